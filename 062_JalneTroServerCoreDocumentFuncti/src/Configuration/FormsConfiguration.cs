using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    /// <summary>
    /// Configuration object to be injected into document and template scripts
    /// in the Forms template to trigger the Forms functionality
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class FormsConfiguration
    {
        [XmlElement("Elements")]
        public ElementsAndGroups ElementsAndGroups { get; set; }

        /// <summary>
        /// Gets all fields of this <see cref="FormsConfiguration"/>, even those that are in a <see cref="Group"/>
        /// </summary>
        public IEnumerable<BaseElement> GetAllBaseElements()
        {
            // Throws if ElementsAndGroups is null, as when the XML has no Elements node; a null
            // Children yields an empty result.
            return ElementsAndGroups.Children?.SelectMany(x => x.GetThisOrChildren()) ??
                   new BaseElement[0];
        }

        /// <summary>
        /// Gets all <see cref="BaseElement"/>s of this <see cref="FormsConfiguration"/> while respecting
        /// the wanted fields and grouping = returns the grouping as defined in this object.
        /// </summary>
        public IEnumerable<Group> GetAllBaseElementsInGroups()
        {
            // Consecutive ungrouped elements are gathered into an untitled Group so every element
            // ends up in a group and the order is kept. For example, A, B, G1, C becomes [Group(A,
            // B), G1, Group(C)].
            var groups = new List<Group>();
            var elementsNotInGroup = new List<BaseElement>();

            foreach (var element in ElementsAndGroups.Children ?? new BaseElementOrGroup[0])
            {
                switch (element)
                {
                    case BaseElement baseElement:
                        elementsNotInGroup.Add(baseElement);

                        break;

                    case Group group:
                        // Closes the pending ungrouped run before the explicit group so elements
                        // stay in document order.
                        if (elementsNotInGroup.Any())
                        {
                            groups.Add(new Group {Children = elementsNotInGroup.ToArray()});
                            elementsNotInGroup.Clear();
                        }

                        groups.Add(group);

                        break;

                    default:
                        throw new System.InvalidOperationException(
                            $"Error in method {nameof(GetAllBaseElementsInGroups)}: Unknown type '{element.GetType().FullName}' is based on {nameof(BaseElementOrGroup)}."
                        );
                }
            }

            // Flushes elements that follow the last explicit group.
            if (elementsNotInGroup.Any())
            {
                groups.Add(new Group {Children = elementsNotInGroup.ToArray()});
                elementsNotInGroup.Clear();
            }

            return groups;
        }

        /// <summary>
        /// Errors and warnings are collected rather than thrown, so one call reports every problem
        /// found.
        /// </summary>
        public ExecutionResult Validate()
        {
            var executionResult = ExecutionResult.OK();

            ElementsAndGroups.Validate(executionResult);

            // Fields with a null ID are grouped under a null key, so several ID-less fields also
            // show up here as duplicates besides the per-field error.
            var entriesOccuringMultipleTimes = GetAllBaseElements().OfType<BaseField>().Select(x => x.Id).
                                                                    GroupBy(x => x).Where(x => x.Count() > 1);

            foreach (var entry in entriesOccuringMultipleTimes)
            {
                var message = $"ID '{entry.Key}' occurs {entry.Count()} times. IDs must be unique.";
                executionResult.AddError(message, message);
            }

            return executionResult;
        }
    }
}
