/*
 * Base for data sources read from the DataSources configuration. It holds the Id and the
 * Selectors, filters selectors by load behavior, and leaves query execution to subclasses.
 * MapResults writes a result table back into the view XML's Collection elements, the section's
 * single data nodes, or both, as the selector's Result describes.
 */
using System.Data;
using System.Xml.Linq;
using JalneTro.Server.DocumentParameter.ViewComponents;
using JalneTro.Shared.Document;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources
{
    /// <summary>
    /// Provides the basic implemenation for MapResults and ICustomContent
    /// </summary>
    public abstract class BaseDataSource : ReferenceElement, IDataSource
    {
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the selectors.
        /// </summary>
        [XmlElement(typeof(Selector), ElementName = "Selector")]
        public List<Selector> Selectors { get; set; }

        /// <summary>
        /// Output follows the order of behaviors, not the config order: [OnlyOnce, Always] gives
        /// every OnlyOnce selector, then every Always one. Enum.Parse is case-sensitive, so an
        /// unknown LoadBehaviour name throws ArgumentException.
        /// </summary>
        public IEnumerable<Selector> GetSelectorsByLoadBehavior(List<LoadBehavior> behaviors)
        {
            var selectors = new List<Selector>();

            foreach (var behavior in behaviors)
            {
                selectors.AddRange(Selectors.Where(x => ((LoadBehavior)System.Enum.Parse(typeof(LoadBehavior), x.LoadBehaviour)) == behavior));
            }

            return selectors;
        }

        /// <summary>
        /// Executes the selector.
        /// </summary>
        /// <param name="selector">The selector.</param>
        /// <param name="input">The input.</param>
        /// <param name="viewDataNodes">The view data nodes.</param>
        /// <returns></returns>
        public abstract CustomContentSection ExecuteSelector(Selector selector, CustomContentSection input,XElement viewDataNodes);

        /// <summary>
        /// Maps the results.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="selector">The selector.</param>
        /// <param name="parameterSection">The parameter section.</param>
        /// <param name="viewDataNodes">The view data nodes.</param>
        /// <returns></returns>
        public static CustomContentSection MapResults(
            DataTable table,
            Selector selector,
            CustomContentSection parameterSection,
            XElement viewDataNodes)
        {
            // Needs a CollectionMap and at least one child in viewDataNodes. Each row becomes an
            // Element with one Text per column, holding the column name as Id and the cell as
            // content: for columns A,B and row (1,x) that is Element > Text Id=A "1", Text Id=B
            // "x".
            if (selector.Result.CollectionMap != null && viewDataNodes.HasElements)
            {
                foreach (DataRow row in table.Rows)
                {
                    var collectionElement = new XElement("Element");

                    foreach (DataColumn col in table.Columns)
                    {
                        var el = new XElement("Text", row[table.Columns.IndexOf(col)]);
                        el.SetAttributeValue("Id", col);
                        collectionElement.Add(el);

                    }

                    // First throws InvalidOperationException when no Collection has the mapped Id.
                    viewDataNodes.Elements("Collection").First(
                        x => x.Attribute("Id").Value == selector.Result.CollectionMap.Id).Add(
                            collectionElement);
                }
            }
            // Each SingleMap entry pairs a table column (Source) with a data node Id (Target);
            // First throws if no node has that Id.
            if (selector.Result.SingleMap.Count > 0)
            {
                // With exactly one row, a combo box gets the value as its only item under a new
                // Guid key, and other nodes get it through SetValue. An empty table changes
                // nothing.
                if (table.Rows.Count == 1 && table.Rows.Count != 0)
                {
                    foreach (var mapping in selector.Result.SingleMap)
                    {
                        var targetType = parameterSection.DataNodes.First(x => x.Id == mapping.Target).GetType();
                        var row = table.Select().First();
                        if (targetType == typeof(ComboBoxNode))
                        {
                            var node = (ComboBoxNode)parameterSection.DataNodes.First(x => x.Id == mapping.Target);
                            node.ListItems.Clear();
                            node.ListItems.Add(System.Guid.NewGuid().ToString(), row[mapping.Source].ToString());
                            // Removing the node and adding it again moves it to the end of
                            // DataNodes.
                            parameterSection.DataNodes.Remove(parameterSection.DataNodes.First(x => x.Id == mapping.Target));
                            parameterSection.DataNodes.Add(node);
                        }
                        else
                        {
                            parameterSection.DataNodes.First(x => x.Id == mapping.Target).SetValue(row[mapping.Source].ToString());
                        }
                    }
                }
                else if (table.Rows.Count > 1)
                {
                    // With several rows, a combo box gets one item per row, and other nodes take
                    // only the first row.
                    foreach (var mapping in selector.Result.SingleMap)
                    {
                        if (parameterSection.DataNodes.First(x => x.Id == mapping.Target).GetType() == typeof(ComboBoxNode))
                        {
                            var storedItem = new KeyValuePair<string, string>();
                            var node = (ComboBoxNode)parameterSection.DataNodes.First(x => x.Id == mapping.Target);

                            // The selection is kept only when the list does not hold exactly one
                            // item and SelectedValue is set. It is matched against item keys, and
                            // First throws if no key matches.
                            if (node.ListItems.Count != 1 &&
                                !string.IsNullOrEmpty(node.SelectedValue))
                            {
                                storedItem = node.ListItems.Where(x => x.Key == node.SelectedValue).Select(x => x).First();
                            }
                            node.ListItems.Clear();
                            foreach (DataRow row in table.Rows)
                            {
                                // A null Key means nothing was kept, so every row gets a new Guid
                                // key. Otherwise a row whose text equals the kept text reuses its
                                // key, so SelectedValue still names an item. For example, kept
                                // (k1,Red) and rows Red, Blue give (k1,Red) and (new Guid,Blue).
                                if (storedItem.Key == null)
                                {
                                    node.ListItems.Add(System.Guid.NewGuid().ToString(), row[mapping.Source].ToString());
                                }
                                else
                                {
                                    if (row[mapping.Source].ToString() == storedItem.Value)
                                    {
                                        node.ListItems.Add(storedItem.Key, storedItem.Value);
                                    }
                                    else
                                    {
                                        node.ListItems.Add(System.Guid.NewGuid().ToString(), row[mapping.Source].ToString());
                                    }
                                }
                            }
                            parameterSection.DataNodes.Remove(parameterSection.DataNodes.First(x => x.Id == mapping.Target));
                            parameterSection.DataNodes.Add(node);
                        }
                        else
                        {
                            parameterSection.DataNodes.First(x => x.Id == mapping.Target).SetValue(table.Rows[0][mapping.Source].ToString());
                        }
                    }
                }
            }
            return parameterSection;
        }
    }
}
