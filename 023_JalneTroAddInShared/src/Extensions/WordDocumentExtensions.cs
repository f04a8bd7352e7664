using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Shared.Extensions
{
    /// <summary>
    /// Document-wide operations on a Word document: its content controls in every story, revisions
    /// and fields.
    /// </summary>
    public static class WordDocumentExtensions
    {
        /// <summary>
        /// The content controls of all stories (body, headers, footers, ...), each once.
        /// </summary>
        public static IEnumerable<JalneTro.AddIn.Shared.Binding.ContentControl> GetContentControls(this Document document)
        {
            var controls = new List<NetOffice.WordApi.ContentControl>();
            foreach (Range story in document.StoryRanges)
            {
                for (var range = story; range != null; range = range.NextStoryRange)
                {
                    controls.AddRange(range.ContentControls.Where(control => !controls.Contains(control)));
                }
            }

            return controls.Select(control => new JalneTro.AddIn.Shared.Binding.ContentControl(control));
        }

        /// <summary>
        /// Rejects the revisions made at or after the given time.
        /// </summary>
        public static void RejectRevisions(this Document document, DateTime since)
        {
            foreach (var revision in document.Revisions.Where(revision => revision.Date >= since).ToList())
            {
                revision.Reject();
            }
        }

        /// <summary>
        /// Brings the field results of the document up to date.
        /// </summary>
        public static void RefreshContents(this Document document)
        {
            document.Fields.Update();
        }
    }
}
