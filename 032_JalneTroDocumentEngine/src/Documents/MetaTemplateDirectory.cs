using JalneTro.DocumentEngine.Documents.External;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.Shared.Document;
using System;
using System.Linq;
using System.Collections.Generic;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Enum;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Diagnostics;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary> The meta template directory.</summary>
    public class MetaTemplateDirectory
    {
        #region Singleton

        /// <summary>
        /// Filled once in the constructor and never changed afterwards; all queries filter this
        /// list.
        /// </summary>
        private readonly List<IMetaTemplate> _metaTemplates;

        /// <summary>
        /// Created on first use of the class, so the feature checks in the constructor run at that
        /// moment and are not re-evaluated later.
        /// </summary>
        public static MetaTemplateDirectory Instance { get; } = new MetaTemplateDirectory();

        #endregion Singleton

        /// <summary>Initializes a new instance of the <see cref="MetaTemplateDirectory"/> class.</summary>
        public MetaTemplateDirectory()
        {
            _metaTemplates = new List<IMetaTemplate>();

            // Templates of each office package are registered only when the matching feature is
            // enabled; disabled packages' ids are then not found by Get.
            if (FeaturesHelper.IsEnabled(Feature.Word))
            {
                _metaTemplates.Add(new Word.WordTemplate());
                _metaTemplates.Add(new Word.WordVirtualTemplate());
                _metaTemplates.Add(new Word.WordLayoutTemplate());
                _metaTemplates.Add(new Word.WordStyleTemplate());
                _metaTemplates.Add(new Word.WordThemeTemplate());
                _metaTemplates.Add(new Word.WordAddressCoverTemplate());
                _metaTemplates.Add(new Word.WordLabelTemplate());
                _metaTemplates.Add(new Word.WordCampaignTemplate());
            }
            if (FeaturesHelper.IsEnabled(Feature.Outlook))
            {
                _metaTemplates.Add(new Outlook.OutlookCampaignTemplate());
                _metaTemplates.Add(new Outlook.OutlookMessageTemplate());
                _metaTemplates.Add(new Outlook.OutlookSignatureTemplate());
                _metaTemplates.Add(new Outlook.OutlookDisclaimerTemplate());
                _metaTemplates.Add(new Outlook.OutlookThemeTemplate());
            }
            if (FeaturesHelper.IsEnabled(Feature.Excel))
            {
                _metaTemplates.Add(new Excel.ExcelTemplate());
            }
            if (FeaturesHelper.IsEnabled(Feature.PowerPoint))
            {
                _metaTemplates.Add(new PowerPoint.PowerPointTemplate());
            }
            // External templates are added regardless of feature flags.
            _metaTemplates.Add(new External.ExternalTemplate());
            _metaTemplates.Add(new External.ExternalDistributionTemplate());
        }

        /// <summary>Gets an IMetaTemplate from the MetaTemplateDirectory.</summary>
        /// <param name="metaTemplateId">The Id of the MetaTemplate.</param>
        /// <returns>An IMetaTemplate.</returns>
        public IMetaTemplate Get(Guid metaTemplateId)
        {
            // Returns null for an unknown id; the first match wins if two templates share an id.
            return _metaTemplates.FirstOrDefault(x => x.Id == metaTemplateId);
        }

        /// <summary>Gets an IMetaTemplate Enumeration by an application.</summary>
        /// <param name="application">The Application.</param>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByApplication(IApplication application)
        {
            // Throws if application is null; the id is read once before the lazy query runs.
            var applicationId = application.Id;
            // The result is lazy: it is evaluated each time it is enumerated.
            return _metaTemplates.Where(x => x.Application.Id == applicationId);
        }

        /// <summary>Gets an IMetaTemplate Enumeration by sender type.</summary>
        /// <param name="sender">The Sender.</param>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByApplication(SenderType sender)
        {
            Guid applicationId;

            switch (sender)
            {
                case SenderType.Word:
                    applicationId = MicrosoftWord.Application.Id;
                    break;
                case SenderType.Outlook:
                    applicationId = MicrosoftOutlook.Application.Id;
                    break;
                case SenderType.Excel:
                    applicationId = MicrosoftExcel.Application.Id;
                    break;
                case SenderType.PowerPoint:
                    applicationId = MicrosoftPowerPoint.Application.Id;
                    break;
                // Unmapped senders map to the unknown application, which among the registered
                // templates yields none, since NullMetaTemplate is not in this list.
                default:
                    applicationId = UnknownApplication.Application.Id;
                    break;
            }

            return _metaTemplates.Where(x => x.Application.Id == applicationId);
        }

        /// <summary>Gets an IMetaTemplate Enumeration by their AccessibleIgnorePermissions Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByAccessibleIgnorePermissions() => _metaTemplates.Where(x => x.AccessibleIgnorePermissions);

        /// <summary>Gets an IMetaTemplate Enumeration by their CanBeUsedByUser Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByCanBeUsedByUser() => _metaTemplates.Where(x => x.CanBeUsedByUser);

        /// <summary>Gets an IMetaTemplate Enumeration by their CanNotBeUsedByUser Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByCanNotBeUsedByUser() => _metaTemplates.Where(x => !x.CanBeUsedByUser);

        /// <summary>Gets an IMetaTemplate Enumeration by their IsStyleTemplate Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByStyleTemplate() => _metaTemplates.Where(x => x.IsStyleTemplate);

        /// <summary>Gets an IMetaTemplate Enumeration by their IsLayoutTemplate Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByLayoutTemplate() => _metaTemplates.Where(x => x.IsLayoutTemplate);

        /// <summary>Gets an IMetaTemplate Enumeration by their IsTimeTrigger template Property.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> GetByTimeTriggeredTemplate() => _metaTemplates.Where(x => x.CanBePublishedViaTimeTrigger);

        /// <summary>Gets an IMetaTemplate Enumeration of all meta templates to be used in design studio</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        /// <remarks>In the meantime this return the same content as GetByCanNotBeUsedByUser. Open to change.</remarks>
        public IEnumerable<IMetaTemplate> GetByAdministrationUsageOnlyTemplates() => GetByCanNotBeUsedByUser();

        /// <summary>Gets an Enumeration of all IMetaTemplates.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<IMetaTemplate> MetaTemplates => _metaTemplates;

        /// <summary>Gets an Enumeration of Ids of all IMetaTemplates.</summary>
        /// <returns>An enumeration of IMetaTemplates.</returns>
        public IEnumerable<Guid> AllMetaTemplateIds => _metaTemplates.Select(x => x.Id);

        /// <summary>The meta template policy settings key</summary>
        public static string MetaTemplatePolicySettingsKey = "MetaTemplatePolicies";

        /// <summary>
        ///   Checks the given meta template policies. Only the disable flag is supported so far.
        /// </summary>
        /// <param name="id">The meta template identifier.</param>
        /// <param name="possiblePolicy">The possible policy.</param>
        public static bool IsDisabledViaPolicy(Guid id, string possiblePolicy)
        {
            // An empty or blank policy, or the literal "[]", means nothing is disabled.
            if (string.IsNullOrWhiteSpace(possiblePolicy) || possiblePolicy == "[]")
            {
                return false;
            }

            try
            {
                // Matches a Disable element anywhere in the document whose id attribute equals the
                // Guid in its default lowercase hyphenated form, so an id written in upper case
                // will not match.
                if (XElement.Parse(possiblePolicy).XPathSelectElement(string.Format(@"//Disable[@id='{0}']", id)) != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("MetaTemplate Policy XML validation failed with: " + e.ToMessageStack());
                return false;
            }
        }
    }
}
