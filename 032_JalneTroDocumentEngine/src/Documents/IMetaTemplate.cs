/*
 * Describes a meta template: its identity and owning application, and conversion of its
 * configuration between stored field text and an object. It also has flags saying how templates of
 * this kind may be opened, tested, published, nested and used, plus access to inherited meta
 * templates, an icon of a requested size and the bytes of an empty template.
 */
using JalneTro.Shared.Document;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalneTro.DocumentEngine.Documents
{
    public interface IMetaTemplate
    {
        //Core Properties
        Guid Id { get; }
        string Name { get; }
        IApplication Application { get; }

        //Meta Template Config
        IMetaTemplateConfiguration ConfigurationToObject(string configurationFieldContent);
        string ConfigurationToString(IMetaTemplateConfiguration metaTemplateConfiguration);

        bool IsStyleTemplate { get; }
        bool IsLayoutTemplate { get; }
        bool AccessibleIgnorePermissions { get; }
        bool UnderstandsCustomXml { get; }
        bool CanOnlyBeOpenedInDesignMode { get; }
        bool CanBeOpenedInDesignMode { get; }
        bool RunsThroughLegacySteps { get; }
        bool IsCampaign { get; }
        bool CanBeTested { get; }
        bool CanBePublishedViaTimeTrigger { get; }
        bool CanBeSubDocument { get; }
        bool CanMergeSubDocument { get; }
        bool CanBeUsedByUser { get; }

        List<IMetaTemplate> QueryInheritedMetaTemplates();

        bool ShowIconOnlyInAdminMode { get; }
        Bitmap GetIcon(int dimension);

        //GenerateEmptyTemplate
        byte[] GetEmptyTemplate();
    }
}
