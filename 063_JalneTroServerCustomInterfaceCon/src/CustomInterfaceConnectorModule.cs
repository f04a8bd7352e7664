/*
 * Turns interface XML supplied as arguments into an "Interfaces" content section of a template's
 * custom XML part, exported as a server function module through MEF/Prism. Execute reads the
 * configured InterfaceDescription elements, fetches the XML arguments keyed by the module Id, and
 * hands both to CreateSection, which replaces any existing section of that name. Each matched
 * description becomes a data node group: ParseXPath finds the element and value path for a node,
 * CreateDataNode reads text or image content from them, and ParseRecursiveNodeCollection repeats
 * this for nested repeating collections. In design mode, nodes without input get placeholder text
 * and a fallback image instead. Warnings and infos from every step are merged into one
 * ExecutionResult.
 */
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Server.CustomInterfaceConnector.Resources;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;

namespace JalneTro.Server.CustomInterfaceConnector
{
    /// <summary>
    /// Exported twice, once as a Prism module named "Server.ConnectInterfaceDefinition" and once as
    /// a plain MEF export, both under IServerFunctionModule.
    /// </summary>
    [ModuleExport("Server." + ModuleName, typeof(IServerFunctionModule))]
    [Export(typeof(IServerFunctionModule))]
    public class CustomInterfaceConnectorModule : BaseDocumentFunctionModule, IServerFunctionModule, IDocumentFunction
    {
        /// <summary>
        /// Shared by the module export name and the Name property, so both stay identical.
        /// </summary>
        public const string ModuleName = "ConnectInterfaceDefinition";

        #region Properties
        /// <summary>
        /// Fixed identity of the function; Execute also uses it to build the "Arguments_{Id}"
        /// service key for the input XML.
        /// </summary>
        public override Guid Id => Guid.Parse("70E94788-CE84-4460-9698-5663878A295B");

        public override int FontAwesomeIcon => 0xf0b0;

        public override string Name => ModuleName;

        public override string DisplayName => Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        /// <summary>
        /// Restricts the function to these Word template kinds plus the Excel template.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordStyleTemplate.ID, WordLayoutTemplate.ID, WordAddressCoverTemplate.ID, WordLabelTemplate.ID, WordCampaignTemplate.ID, ExcelTemplate.ID };

        /// <summary>
        /// Loaded from an embedded resource in this assembly; the configuration it holds is
        /// expected to contain InterfaceDescription elements under its root.
        /// </summary>
        public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.Server.CustomInterfaceConnector.Configuration.defaultconfig.xml", false, typeof(CustomInterfaceConnectorModule));

        #endregion Properties

        #region Member

        /// <summary>
        /// Returns null when there is no configuration XML at all, otherwise a List (possibly
        /// empty); Execute relies on the List type when it casts the result to IList.
        /// </summary>
        private static IEnumerable<InterfaceDescription> LoadInterfaceDescriptions(Configuration configuration, ExecutionResult executionResult)
        {
            if (configuration == null || configuration.Xml == null || configuration.Xml.Root == null)
                return null;

            // Only direct InterfaceDescription children of the root are read; descriptions nested
            // deeper are ignored.
            IEnumerable<XElement> configInterfaceDescriptions = configuration.Xml.Root.XPathSelectElements("InterfaceDescription");
            List<InterfaceDescription> allInterfaceDescriptions = new List<InterfaceDescription>();
            try
            {
                // A single invalid element aborts the whole AddRange, so on failure the list stays
                // empty rather than holding the descriptions before the bad one.
                allInterfaceDescriptions.AddRange(configInterfaceDescriptions.Select(interfaceDescription => interfaceDescription.ToString().DeserializeNotStrict<InterfaceDescription>()));
            }
            catch (Exception ex)
            {
                // The exception text is embedded so the warning shows which part of the
                // configuration failed to deserialize.
                string error = $"CustomInterfaceConnectorModule: Invalid configuration xml ({ex})";
                executionResult.AddWarning(error, error);
            }

            return allInterfaceDescriptions;
        }

        /// <summary>
        /// Rebuilds the "Interfaces" section of documentPart from the descriptions and input, then
        /// regenerates the part's content; in design mode it builds every description, otherwise
        /// only those named by Interface elements in input.
        /// </summary>
        private static ExecutionResult CreateSection(JalneTroDocumentPart documentPart, IList<InterfaceDescription> interfaceDescriptions, XElement input, bool isDesignMode)
        {
            ExecutionResult result = ExecutionResult.OK();

            // A missing part is reported as a warning and nothing else is done.
            if (documentPart == null)
            {
                return result.AddWarning("Missing document part", "Missing document part");
            }

            // With no descriptions the section is only built when input carries at least one
            // Interface of type Data, which needs no description; otherwise an info is returned
            // and the part is left untouched.
            if (interfaceDescriptions == null || !interfaceDescriptions.Any())
            {
                if (!(input?.XPathSelectElements("/Interface[@type='Data']")?.Any() ?? false))
                {
                    return result.AddInfo("No interfaces defined", "No interfaces defined");
                }
            }

            // CreateSections runs before the lookup so an existing "Interfaces" section can be
            // found and dropped, keeping exactly one section of that name.
            documentPart.CreateSections();
            var section = documentPart.Sections.FirstOrDefault(s => s.Name == "Interfaces");
            if (section != null)
            {
                documentPart.Sections.Remove(section);
            }

            // A fresh section is always built, so groups from an earlier run never survive.
            section = new CustomContentSection
            {
                Name = "Interfaces"
            };

            // Absolute paths are evaluated from the root of input's tree, not relative to input
            // itself.
            IEnumerable<XElement> nodes = input?.XPathSelectElements("/Interface");
            if (nodes == null || !nodes.Any())
            {
                // In execution mode an input without Interface elements still replaces the section
                // with an empty one and regenerates content, so stale values are cleared.
                if (isDesignMode == false)
                {
                    result.AddWarning("Custom interface connecter is configured but input did not contain any interface.", "Custom interface connecter is configured but input did not contain any interface.", "http://docs.vendor.example/connect/de/functions/custominterface/");
                    documentPart.Sections.Add(section);
                    documentPart.CreateContent();
                    return result;
                }
            }

            // Design mode builds every description against the whole input, which may be null;
            // execution mode builds only the interfaces actually delivered.
            if (isDesignMode)
            {
                // Each description gets one group even if input has no matching Interface element.
                interfaceDescriptions.ToList().ForEach(x => section.DataNodeGroups.Add(CreateNodeGroup(x, input, isDesignMode)));
            }
            else
            {
                // Every Interface element in input is visited, including several with the same
                // name, each producing its own group.
                foreach (var element in nodes)
                {
                    var interfaceName = element.Attribute("Name").Value;
                    // Names are compared case-insensitively, so an element named "INVOICE" matches
                    // a description named "invoice".
                    var interfaceDescription = interfaceDescriptions.FirstOrDefault(i => i.Name.ToLowerInvariant() == interfaceName.ToLowerInvariant());
                    // special template interface (do not have an interface description)
                    if (element.Attribute("type")?.Value == "Data")
                    {
                        continue;
                    }

                    // Unknown interface names are skipped with a warning rather than failing the
                    // whole run.
                    if (interfaceDescription == null)
                    {
                        var message = $"Custom interface connecter: Received an interface named \"{interfaceName}\" but no configuration was found.";
                        result.AddWarning(message, message, "http://docs.vendor.example/connect/de/functions/custominterface/");
                        continue;
                    }

                    section.DataNodeGroups.Add(CreateNodeGroup(interfaceDescription, element, isDesignMode));

                }
            }

            // Data interfaces are added in both modes, after the described ones, so they come last
            // in the section.
            if (input != null)
            {
                var dataInterfaces = input.XPathSelectElements($"/Interface[@type='Data']");
                foreach (var interfaceElement in dataInterfaces)
                {
                    // The group Id is the interface's Name attribute; it gets no Label, unlike
                    // groups built from descriptions.
                    CustomDataNodeGroup nodeGroup = new CustomDataNodeGroup()
                    {
                        Id = interfaceElement.Attribute("Name").Value,
                    };
                    // Each child element of the Data interface is converted one to one, in
                    // document order, without any description.
                    nodeGroup.DataNodes.AddRange(interfaceElement.Elements().Select(element => CustomDataNode.ConvertFrom(element)));
                    section.DataNodeGroups.Add(nodeGroup);
                }
            }

            documentPart.Sections.Add(section);
            documentPart.CreateContent();
            return result;
        }

        /// <summary>
        /// Builds one group for a description: its flat nodes first, then one CollectionNode per
        /// node collection; returns null when the description has no name.
        /// </summary>
        private static CustomDataNodeGroup CreateNodeGroup(InterfaceDescription interfaceDescription, XElement input, bool isDesignMode)
        {
            if (string.IsNullOrEmpty(interfaceDescription.Name))
            {
                return null;
            }

            // Label falls back to the name when the description text is empty.
            CustomDataNodeGroup nodeGroup = new CustomDataNodeGroup()
            {
                Id = interfaceDescription.Name,
                Label = string.IsNullOrEmpty(interfaceDescription.Description) ? interfaceDescription.Name : interfaceDescription.Description
            };

            // Above 100 nodes the nodes are resolved in parallel; each node is independent, so
            // only the collection of results needs to be thread-safe.
            if (interfaceDescription.Nodes.Count > 100)
            {
                Trace.TraceInformation("CustomInterfaceConnector detected more then 100 elements - use asParallel.");
                ConcurrentBag<CustomDataNode> dataNodes = new ConcurrentBag<CustomDataNode>();
                // ConcurrentBag gives no ordering guarantee, so in this branch the group's node
                // order need not match the configured node order.
                interfaceDescription.Nodes.AsParallel().ForAll(node =>
                {
                    XElement nodeElement = ParseXPath(interfaceDescription, input, node, out var valueXPath);
                    dataNodes.Add(CreateDataNode(node, nodeElement, valueXPath, isDesignMode));
                });
                // Added after the parallel loop completes, so the group itself is only touched on
                // one thread.
                nodeGroup.DataNodes.AddRange(dataNodes);
            }
            else
            {
                // The sequential path keeps nodes in configuration order.
                interfaceDescription.Nodes.ForEach(node =>
                {
                    XElement nodeElement = ParseXPath(interfaceDescription, input, node, out var valueXPath);
                    nodeGroup.DataNodes.Add(CreateDataNode(node, nodeElement, valueXPath, isDesignMode));
                });
            }


            // Collections are appended after all flat nodes.
            foreach (InterfaceDescription.NodeCollection n in interfaceDescription.NodeCollections)
            {
                CollectionNode node = new CollectionNode()
                {
                    Id = n.Id,
                };

                //Design mode = Create Demo Sections with Placeholder
                if (input == null & isDesignMode)
                {
                    var ele = new CollectionNodeElement();
                    // Recursing with a null input makes every nested node fall back to its
                    // placeholder text, giving one demo element per collection.
                    ele.DataNodes.AddRange(ParseRecursiveNodeCollection(interfaceDescription, input, isDesignMode, n));
                    node.Elements.Add(ele);
                }
                else if (input != null) //Execution mode => Parse Elements
                {
                    // One CollectionNodeElement per match, with the matched element as the new
                    // input, so nested node XPaths resolve relative to each repeated item; no
                    // match gives an empty collection.
                    foreach (var element in input.XPathSelectElements(n.XPath))
                    {
                        var ele = new CollectionNodeElement();
                        ele.DataNodes.AddRange(ParseRecursiveNodeCollection(interfaceDescription, element, isDesignMode, n));
                        node.Elements.Add(ele);
                    }
                }
                nodeGroup.DataNodes.Add(node);
            }

            return nodeGroup;
        }

        /// <summary>
        /// Same shape as the collection part of CreateNodeGroup but for one collection level,
        /// always sequential; depth is bounded only by the nesting of the configuration.
        /// </summary>
        private static List<CustomDataNode> ParseRecursiveNodeCollection(InterfaceDescription interfaceDescription, XElement input, bool isDesignMode, InterfaceDescription.NodeCollection nodeCollection)
        {
            List<CustomDataNode> dataNodes = new List<CustomDataNode>();

            foreach (var node in nodeCollection.Nodes)
            {
                XElement nodeElement = ParseXPath(interfaceDescription, input, node, out var valueXPath);

                var dataNode = CreateDataNode(node, nodeElement, valueXPath, isDesignMode);
                dataNodes.Add(dataNode);
            }

            // Nested collections are appended after the level's plain nodes, mirroring
            // CreateNodeGroup's order.
            foreach (var n in nodeCollection.NodeCollections)
            {
                CollectionNode node = new CollectionNode()
                {
                    Id = n.Id,
                };

                //Design mode = Create Demo Sections with Placeholder
                if (input == null & isDesignMode)
                {
                    var ele = new CollectionNodeElement();
                    ele.DataNodes.AddRange(ParseRecursiveNodeCollection(interfaceDescription, input, isDesignMode, n));
                    node.Elements.Add(ele);
                }
                else if (input != null) //Execution mode => Parse Elements
                {
                    foreach (var element in input.XPathSelectElements(n.XPath))
                    {
                        var ele = new CollectionNodeElement();
                        ele.DataNodes.AddRange(ParseRecursiveNodeCollection(interfaceDescription, element, isDesignMode, n));
                        node.Elements.Add(ele);
                    }
                }
                dataNodes.Add(node);
            }

            return dataNodes;
        }

        /// <summary>
        /// Resolves which element a node's value is read from and which path extracts it;
        /// valueXPath starts as the node's own XPath.
        /// </summary>
        private static XElement ParseXPath(InterfaceDescription interfaceDescription, XElement input, InterfaceDescription.Node node, out string valueXPath)
        {
            XElement nodeElement;
            // A node with its own XPath is read relative to input; otherwise the description-level
            // lookup below applies.
            valueXPath = node.XPath;
            if (string.IsNullOrEmpty(node.XPath))
            {
                //Take value+type attributes of  /Interface[@Name='Invoice']/Node[@Id='TotalAmount']
                var xpath = string.IsNullOrEmpty(interfaceDescription.ItemXPath)
                    ? $"//Interface[@Name='{interfaceDescription.Name}']/Node[@Id='{node.Id}']"
                    : string.Format(interfaceDescription.ItemXPath, node.Id);
                // With Name "Invoice" and node Id "TotalAmount" and no ItemXPath this searches
                // "//Interface[@Name='Invoice']/Node[@Id='TotalAmount']"; an ItemXPath of
                // "Item[@key='{0}']" would give "Item[@key='TotalAmount']" instead.
                nodeElement = input?.XPathSelectElement(xpath);
                // The description-wide ValueXPath then applies; if it is empty, CreateDataNode
                // falls back to reading the Node element's Value attribute or text.
                valueXPath = interfaceDescription.ValueXPath;
            }
            else
            {
                // The element itself is returned and the node's XPath is later evaluated against
                // it.
                nodeElement = input;
            }

            return nodeElement;
        }

        /// <summary>
        /// Produces a TextNode or an ImageNode for one configured node; content comes from
        /// valueXPath evaluated on input, from a Node element's Value attribute or text, or from
        /// placeholder text in design mode.
        /// </summary>
        private static CustomDataNode CreateDataNode(InterfaceDescription.Node node, XElement input, string valueXPath, bool isDesignMode)
        {
            // A single space rather than an empty string is the default, and it is also what
            // TryGetBase64Image treats as blank.
            var content = " "; // default-placeholder if no value delivered
            XObject targetNode = null;

            if (input != null)
            {
                // XPathEvaluate returns a sequence only for node-set expressions; a string, number
                // or boolean result fails the cast, leaving targetNode null and the default
                // content.
                if (!string.IsNullOrEmpty(valueXPath))
                {
                    // get inner-text or attribute of node by path-expression
                    (input.XPathEvaluate(valueXPath) as IEnumerable<object>)?.FirstOrDefault(o =>
                    {
                        // The predicate captures the first item and returns true at once, so only
                        // the first match is used and later ones are never looked at.
                        targetNode = o as XObject;
                        return true;
                    });
                }
                else
                {
                    // special interface-description for node of input
                    if (input.Name == "Node") // input is interface-description
                    {
                        var valueAttr = input.Attribute("Value");
                        if (valueAttr == null) // enter <node></node>
                        {
                            targetNode = input;
                        }
                        else
                        {
                            targetNode = valueAttr; // <node value="xyz"/>
                        }
                    }
                }

                // Attributes win over elements; an empty attribute or element value leaves the
                // default space rather than an empty string.
                if (targetNode != null)
                {
                    XAttribute targetAttr = targetNode as XAttribute;
                    XElement targetElement = targetNode as XElement;
                    if (targetAttr != null && !string.IsNullOrEmpty(targetAttr.Value))
                    {
                        content = targetAttr.Value;
                    }
                    else if (targetElement != null && !string.IsNullOrEmpty(targetElement.Value))
                    {
                        content = targetElement.Value;
                    }
                }
            }
            else
            {
                // Without input, non-design runs keep the single space and design runs show the
                // configured placeholder text.
                if (isDesignMode)
                    content = node.PlaceholderText;
            }

            // The type check is exact and case-sensitive; any other value, including null, yields
            // a text node.
            if (node.Type == "Image")
            {
                var imageNode = new ImageNode
                {
                    Id = node.Id,
                    Label = node.Label ?? node.Id,
                    Tracked = node.Tracked,
                    ImageBase64 = TryGetBase64Image(content, isDesignMode)
                };
                return imageNode;
            }
            else
            {
                TextNode textNode = new TextNode
                {
                    Id = node.Id,
                    Label = node.Label ?? node.Id,
                    Tracked = node.Tracked,
                    Text = content
                };
                return textNode;
            }
        }

        private static string TryGetBase64Image(string content, bool isDesignMode)
        {
            // The fallback string differs between design mode and execution mode.
            string base64image = isDesignMode ?
                "iVBORw0KGgoAAAANSUhEUgAAAEgAAABICAYAAABV7bNHAAAABmJLR0QA/wD/AP+gvaeTAAAACXBI\r\nWXMAAABIAAAASABGyWs+AAAJl0lEQVR42u2bTYgU2xXH/+fequqe8c2Mb3wMwnMWQhDFKG5EkOfG\r\nnRs3IgiCDLMP4i4hIRsDWSWPQCC7uElI9sEEhWzMKowO4QUmGok6IHFUOqTnqz+q7jlvUR9dn11V\r\nPd1P36OPlN1z695b9/zqfNx7q5pEBFMpFvWhB/CxyxRQiUwBlcgUUIlMAZXIFFCJTAGVyBRQiUwB\r\nlYgV/+Px48f04sULBYDHfJ1vxXTdcRxcvnwZ8/PzURnFlxqrq6vNe/fuHT969Oj3Hcexx6ScFPQh\r\nFesN63fUstz+iKh7+/btr+7cufPfsDBhQSKCubm57929e/fLs2fPfsbM47YkAAARTaLbOjDyxkRb\r\nW1vdVqv1AwC/zwUEAJZl0fLycuP06dONCfE5GIEJLa6VUpiZmVGdTseOl6cBiT8GATPjYwQ0KWHm\r\nXPiVsth3dUukil5WXjukfJmI4HkeWq0W+v3+JGPINyJEhMXFRczMzIwMKCOe5+H169fodDrQWn9o\r\nHUcWEYGIoNlsjgxoaOeHDx/G3Nzch9ZzJCEi9Ho9vH//vnKbWoBCMcaAWYAyTxtH6BqjNxNQO/GM\r\nBIhFsC0EwqFSCgRC1ZAl0X+ADL6MDc4h6gLw8q8duN5YAAkEfVFQQXOlCLZWsC0FrQhEPhQCAKKM\r\nEUjmDwnmF+nv/nmBQMQvYxH/YP8zaiNJwBlAJBAkx0JEkUURUS6kkQDFxbEUPpl10LBUJrtJbMTR\r\nZSVZ4lehWJtU/Xg/EkuxATgWQAJYhgWGGYZDoGEvlOup0bWGpPu8iWJlJyUCZpsWHEuBg1ucdJNI\r\nu4zVhC4UH5skvkROlrIMidpERQQoEEgDWmlIAMszcSvLwokfRaAOZEEqcB/PcMJa4kolLSd7vlDp\r\n1ICTICVRMQlSAPhubmnAY/gJJbA9GQJn7IAAwIhAWBDXMDHgmHaJ2JICk4QmORZXUD/ovwgsQfwk\r\nkdK9invlAiKiynlDIDBGIMzJuBJXIp2VYppJvDRtQSI5oGM9SUZnDNM1FuUKraZKkK67JwPDDCEa\r\nZJE4qIzigqzb5ddPws2/PZkSSaIgijxucEMEue4VZrG0HMjFRADDAkbaxMPhJHWJAAQDT1p+kcJF\r\nksxLRMidb/mQIgcduPsBg3RlKzIsmZZS0IWkfCZZI6td5QlmzExCa8gqLP5MOgdOnTRfC44AAMcs\r\nJWESoytc+foBjPj8Kw+OSGBhSJ6bfBYTZGfK3+BOSN62S641BDdOKOtOdYP0t1bSigJIBN5Ewqjo\r\nXh8ZoNAasvOp1PQxVn9gvQSKYh8R+e0jK/HXYkVwJpbFRo8pYSxgGLgw4sGICyN9uNyFiy5YXHjo\r\nQeD56tOgpQBQsGBRAxYa0ORAwYGGDU0ObGqAMNjUo1iaj8tElxoMD8z9YLmh/CMRIGXwTxgMA096\r\n6HMHrnTgSRceujDoQ+CBlPF3BRwLjrZhaQuaNJSyoEhDk4IKDhaGEQ4eLOzDyC5c46JrDMA2iBtQ\r\n0oSDOdg0C002dLj9npPBagEiIqmy59zFFvakD2FAmABoaFjBCtvAwIOAQRAwuTDSg5APwdIaltKY\r\n0TYc3YCi2Uh5RSqx9o4vao0wTLiWFkBBQSl/06WhHd8ihcHsW2PX+x92PAZ7Nmxu4hPns8HsfMQ0\r\nXzHFC6BcgPZ96xADFoGXmgFRuGiEgkMaRDYUDR6ksDC6Xq+62UrWTcrKSQuE9rHdewdX5mBB51pN\r\nEayR50Fdt4s2t+s94ajSMxXXTa/io/Iwa4WxLTUTFQgUK/+sFFtP1RhUDZDXxba7XbAVNT4phFKx\r\nPFS6qZo+EGSB1M5iVR6osTAMm4nCGTaWvPLsPtHgb6ZB7DroUqOW24z7IWLa5POXDgXrrRzLiSwj\r\nte0yahaT2FFRI/+io4Iqg1A2Q64CNr0XNWwtNrYgnYEU7l8gCJaUriK58SoPQrgALQJWFFgLAUoy\r\ngBdZzUS2XCOdGRATXJSCO0gYCi1vgEXWUddqcpVOueAoTzVGY0QEUb6FsOEIVLQVoZCAVZT4iqwm\r\nrkQRvFJLDEOBUCb+TGwtllYO2n8RSYyAXQYb9heRFNu3CUGF+zPhvJHy+xx2d6vGqcR5HHCpcRCJ\r\n7ppFIE0QI741MQbpNbRzCqAaJCwrcsXwCLMPJTNROEsvciEWTj0ckCj9FAHKSzTjCdLIukMIClbK\r\nPVI7F/FZr8B/hOQ/RgrqpC2M4s1T7gaBox00dAMsHB1GDGyygy0RgVKDhXVo2VprdLvdTrvdbhcC\r\nkvTTvxpSlOYTd5iQjCmEZGaTAIggsj7uc8Ido/YkGWgCwfLCMr5Y/gIsjL7pw2UXrnEBAT5Vn0KM\r\n4MiRI5ifn4fjONHN3NzcfLe9vf3LkydP/rUQUPYe1becEFZuwER5EI5Aah+IIgX2/HgWjS6MYUFM\r\nCz8ZjP3ePuYb83C0kx1rcO/D9y+ZGZ7nYW1t7V9Pnz798crKyp+WlpYSr39kJop1HxymlQ6VLVoT\r\nFZanAmkUqmzf/Nkw2PUzZFQ3bkHBsdvdxb67D1vbmTHF4YgIdnZ2zJMnT/786tWrn968efMfS0tL\r\nGR1HikGKFD53PseCXsgHV2f9NGRuk1su8ONUOp6RD3bGmcm8fhEG4jicra2t9v3793974cKFn1+7\r\ndu19UYioncU8z0O308WczGEOyVfxcpUr2KvJ1M2rV7TPo4rB2rBhiZUoExEYYyJIGxsbL1ut1t1L\r\nly798eLFix2lil/2rWVBRIR2u41+v5+rZK6rlUzl04qUAk+Vp7/Pzs7i+PHjUVncanq9Hj969Ojv\r\nb9++/eHq6urfFhYWSr1l6MsL8SBqWRaOHTsG13Vzlar6OYk28e+O48C27chqwjfIWq1Wb21t7Q/t\r\ndvtnt27d+s/CQn54KAWUghVdWGuNMIgVbVmWKTBK2zpwAERznBCOiODly5dvHzx48KsrV678+vz5\r\n8zuVyFQBVHdwk1B4VGsLU/j6+vpX/X7/J1evXv3LuXPn8t/gHBXQqAOehMWUAUnPvXZ3d92HDx8+\r\nFJEfrays/LPZbNZlUwwoHofCCxd9FrRPnKvTtkiG9RFfNliWhTdv3uysr6//xnGcL69fv741KpwM\r\noDNnzvCzZ886m5ub/5+dnW2GvxcbttodthquE3yLvlfd2AoA0d7e3tbGxsYvbty48btTp07VeKZU\r\ncGPSF3v+/Pmh3d3dM47jRHP1une7joy77729vXeLi4v/PnHixFh+y0WTVP67INNfPZfIFFCJTAGV\r\nyBRQiUwBlcgUUIlMAZXIFFCJTAGVyNfaqtTnDTi6DQAAACJ6VFh0U29mdHdhcmUAAHjaKy8v18vM\r\nyy5OTixI1csvSgcANtgGWBBTylwAAAAASUVORK5CYII=" :
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=";

            // Covers the single-space default from CreateDataNode, so a missing image becomes the
            // fallback.
            if (string.IsNullOrWhiteSpace(content)) return base64image;

            string check = content.Substring(0, content.Length >= 10 ? 10 : content.Length).ToLower();
            if (check.StartsWith("file://"))
            {
                try
                {
                    // The URI is converted to a local path; a malformed URI throws and is caught
                    // below, returning the fallback.
                    FileInfo file = new FileInfo(new Uri(content).LocalPath);
                    if (file.Exists == false)
                    {
                        Trace.TraceError("TryGetBase64Image: uri invalid. Is not a file: {0}",content);
                        return base64image;
                    }

                    using (FileStream stream = file.OpenRead())
                    {
                        var image = Image.FromStream(stream);
                        return XmlHelper.ImageToBase64(image, image.RawFormat);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("TryGetBase64Image: cannot load image from {0} ex:{1}",content, ex);
                    return base64image;
                }
            }

            // An http(s) URI whose response is not status OK or not an image content type falls
            // through and returns the URI text itself, not the fallback.
            if (check.StartsWith("http://") || check.StartsWith("https://"))
            {
                var imagerequest = (HttpWebRequest)WebRequest.Create(content);
                // No default Windows credentials are sent with the request.
                imagerequest.UseDefaultCredentials = false;
                imagerequest.PreAuthenticate = true;
                try
                {
                    using (var httpWebResponse = (HttpWebResponse)imagerequest.GetResponse())
                    {
                        // A response whose content type does not start with "image" is skipped.
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK && httpWebResponse.ContentType.StartsWith("image"))
                        {
                            using (BinaryReader reader = new BinaryReader(httpWebResponse.GetResponseStream()))
                            {
                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    // A known length is read in one ReadBytes call; -1 means the
                                    // length is unknown and the stream is copied until it ends.
                                    if (httpWebResponse.ContentLength >= 0)
                                    {
                                        Byte[] lnByte = reader.ReadBytes((int) httpWebResponse.ContentLength);
                                        memoryStream.Write(lnByte, 0, lnByte.Length);
                                    }
                                    else
                                    {
                                        reader.BaseStream.CopyTo(memoryStream);
                                    }
                                    memoryStream.Flush();
                                    // Rewinding is required, otherwise Image.FromStream would
                                    // start reading at the end of the written data.
                                    memoryStream.Position = 0;
                                    var image = Image.FromStream(memoryStream);
                                    return XmlHelper.ImageToBase64(image, image.RawFormat);
                                }

                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("TryGetBase64Image: cannot load image from {0} ex:{1}", content, ex);
                    return base64image;
                }
            }
            // Anything that is neither a file nor an http(s) URI is passed through as-is, on the
            // assumption that it already holds base64 image data.
            return content;
        }

        #endregion

        /// <summary>
        /// Handles four commands by rebuilding the Interfaces section; any other command, including
        /// a missing one, only writes a trace line and returns OK.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            ExecutionResult result = ExecutionResult.OK();

            // args is not used further in this method.
            var args = context.GetService<IDocumentFunctionArgs>();
            string command = GetCommand(context);
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");
            }

            bool handled = false; // internal flag if command was processed.

            // Only "DesignData" switches CreateSection into design mode; the other three commands
            // take the execution path.
            if (command == "InitialData" || command == "SilentInitialData" || command == "DesignData" || command == "ConnectUpdate")
            {
                // MergeAndReturnValue merges the messages from parsing the configuration into
                // result and passes the parsed configuration on; deserialization warnings are
                // added to result as well.
                IEnumerable<InterfaceDescription> interfaceDescriptions = LoadInterfaceDescriptions(result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration), false)), result);
                
                ICustomXmlStore customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
                JalneTroDocumentPart documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
                // The input XML is looked up under "Arguments_" plus the module Id, and the list
                // is passed as an IList, which holds because LoadInterfaceDescriptions returns a
                // List or null.
                result.Merge(CreateSection(documentPart, interfaceDescriptions as IList<InterfaceDescription>, context.GetService<XElement>(string.Format("Arguments_{0}", Id)), command == "DesignData"));
                // The rebuilt part is written back and the store reassigned so the changed
                // template data reaches the content container.
                customXmlStore.UpdateOrCreateCustomXmlPart(documentPart);
                content.SetCurrentTemplateData(customXmlStore);
                handled = true;
            }

            // A command that was not handled is only traced, not reported in result.
            if (!handled)
            {
                Trace.WriteLine(Name + ": Command '" + command + "' not handled");
            }

            return result;
        }

        /// <summary>
        /// The IDocumentFunction interface exposes the Guid Id as a string.
        /// </summary>
        string IDocumentFunction.Id => Id.ToString();
    }
}
