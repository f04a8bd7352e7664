/*
 * Gives meta templates their default behaviour. Subclasses supply the identity, application, icon
 * and content type, and inherit fixed capability flags along with pipeline and configuration
 * helpers. Combine fills the target container in one of two ways: from this template's empty
 * template and content type when no merge source is usable, or from the merge source's bytes and
 * content type. Configuration strings round-trip through XmlHelper via the two protected static
 * helpers, which overriding subclasses can call.
 */
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JalneTro.DocumentEngine.Documents
{
    public abstract class BaseMetaTemplate : IMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract IApplication Application { get; }
        public abstract System.Drawing.Bitmap GetIcon(int dimension);
        public abstract string ContentType { get; }

        #region ITemplatePartConfigururaion

        /// <summary>
        /// Returns null unless overridden, whereas ConfigurationToString throws. Without an
        /// override, reading a configuration quietly yields nothing, but writing one fails.
        /// </summary>
        public virtual IMetaTemplateConfiguration ConfigurationToObject(string configurationFieldContent)
        {
            return null;
        }

        public virtual string ConfigurationToString(IMetaTemplateConfiguration metaTemplateConfiguration)
        {
            throw new NotSupportedException("Can not call ConfigurationToString on " + this.GetType().FullName + ".");
        }

        #endregion ITemplatePartConfigururaion

        #region IMetaTemplateProperties

        public virtual bool ShowIconOnlyInAdminMode => false;

        public virtual bool IsStyleTemplate => false;

        public virtual bool IsLayoutTemplate => false;

        /// <summary>
        /// Derived from the other two flags, so a subclass that overrides IsStyleTemplate or
        /// IsLayoutTemplate also gets true here without overriding this property.
        /// </summary>
        public virtual bool AccessibleIgnorePermissions => IsStyleTemplate || IsLayoutTemplate;

        public virtual bool CanOnlyBeOpenedInDesignMode => false;

        public virtual bool UnderstandsCustomXml => true;

        public virtual bool CanBeOpenedInDesignMode => true;

        public virtual bool IsCampaign => false;

        public virtual bool CanBeTested => true;

        public virtual bool CanBePublishedViaTimeTrigger => false;

        public virtual bool CanBeSubDocument => false;

        public virtual bool RunsThroughLegacySteps => true;

        public virtual bool CanBeUsedByUser => true;

        public virtual List<IMetaTemplate> QueryInheritedMetaTemplates() => new List<IMetaTemplate>();

        public virtual bool CanMergeSubDocument => false;

        public virtual byte[] GetEmptyTemplate()
        {
            return null;
        }

        #endregion IMetaTemplateProperties

        #region TemplatePipeline

        /// <summary>
        /// The explicit implementation hands the pipeline interface the Guid Id in its string form.
        /// </summary>
        string Pipeline.TemplatePipeline.IMetaTemplate.Id => this.Id.ToString();

        public virtual void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
        {
            // A null merge source, or one whose IsNull reports true, counts as absent. The "??
            // true" sends a null reference into the empty-template branch instead of throwing.
            if (mergeSource?.IsNull() ?? true)
            {
                content.ContentType = ContentType;
                // With the default GetEmptyTemplate, this stores null template data.
                content.SetCurrentTemplateData(GetEmptyTemplate());
                return;
            }

            // The content type comes from the merge source, not from this template's ContentType.
            content.ContentType = mergeSource.ContentType;
            content.SetCurrentTemplateData(mergeSource.GetCurrentTemplateData<byte[]>(true));
        }

        public virtual void MergeSubTemplate(CreationContext context, ContentContainer target, List<(string, int, ContentContainer)> subContents)
        {
            // Only subclasses that override this can merge sub documents; CanMergeSubDocument also
            // defaults to false.
            throw new NotSupportedException($"The meta template {Name} ({Id}) does not support merging sub documents");
        }

        #endregion TemplatePipeline

        #region MetaTemplate Configuration

        protected static T ConfigurationGetFromString<T>(string configurationFieldContent)
            where T : class, IMetaTemplateConfiguration, new()
        {
            if (String.IsNullOrEmpty(configurationFieldContent))
            {
                // Null or empty content yields a default-constructed configuration instead of a
                // deserialization error.
                return new T();
            }

            return XmlHelper.DeserializeNotStrict<T>(configurationFieldContent);
        }

        protected static string ConfigurationCreateString<T>(T metaTemplateConfiguration)
            where T : IMetaTemplateConfiguration
        {
            return XmlHelper.SerializeWithoutXmlDecleration(metaTemplateConfiguration);
        }

        #endregion MetaTemplate Configuration
    }
}
