/*
 * Runs the regulations function of a document pipeline: the host calls Execute, which reads a
 * command from the creation context, loads the current template's custom XML store, and dispatches
 * on that command. All three recognised commands end in WritePart, which fetches the regulations
 * part from the store or creates a new one and writes it back into the store. Execute then saves
 * the store to the content container.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Regulations
    {
    /// <summary>
    /// The two export attributes make the class discoverable both as a named Prism module and
    /// through a plain MEF import of IFunctionModule.
    /// </summary>
    [ModuleExport(ModuleName, typeof(IFunctionModule)), Export(typeof(IFunctionModule))]
    public class RegulationsModule : BaseDocumentFunctionModule
        {
        /// <summary>
        /// This value also serves as the command that triggers DoWork, and being const is what lets
        /// it appear as a case label below.
        /// </summary>
        public const String ModuleName = "Regulations";

        #region Contract Implementation

        /// <summary>
        /// The Guid is parsed anew on each access but always yields the same value.
        /// </summary>
        public override Guid Id => Guid.Parse ("30B9772F-3502-4A3F-988D-94A5ABBBFC67");

        public override String Name => ModuleName;

        public override String DisplayName => Resources.Resources.DisplayName;

        public override String Description => Resources.Resources.Description;

        public override String Version => "1.0";

        /// <summary>
        /// A new array is built on every access, so callers cannot alter a shared list.
        /// </summary>
        public override Guid[] MetaTemplateIds => new [] { WordTemplate.ID, WordVirtualTemplate.ID };

        // Called by host
        public override ExecutionResult Execute (TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, String configuration)
            {
            // retrieve method to address
            String command = GetCommand (context);
            // Returning here happens before the store is loaded, so the template data is neither
            // read nor written back.
            if (command == null)
                {
                Trace.TraceWarning (Name + ": Missing command");
                return ExecutionResult.OK (); // we do not consider this to be critical
                }

            // load CustomXml data
            ICustomXmlStore customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore> (true);

            // handle creation
            switch (command)
                {
                // Both initial-data variants take the same path, so the silent variant behaves
                // identically here.
                case "InitialData":
                case "SilentInitialData":
                    BuildInitialData (customXmlStore);
                    break;

                case "DesignData":
                    BuildDesignData (customXmlStore);
                    break;

                case ModuleName:
                    DoWork (customXmlStore);
                    break;

                default:
                    // An unknown command only logs; control still reaches the write-back below
                    // with no change from this module.
                    Trace.WriteLine (Name + ": Command '" + command + "' not handled");
                    break;
                }

            // store back!
            content.SetCurrentTemplateData (customXmlStore, null);

            return ExecutionResult.OK ();
            }

        public override ExecutionResult ExecuteScripts (JalneTroDocumentPart documentPart, String command, String configuration)
            {
            // scripts are not handled by this function module
            return ExecutionResult.OK ();
            }

        #endregion

        #region Implementation

        private void BuildInitialData (ICustomXmlStore store)
            {
            WritePart (store);
            }

        private void BuildDesignData (ICustomXmlStore store)
            {
            WritePart (store);
            }

        private void DoWork (ICustomXmlStore store)
            {
            WritePart (store);
            }

        /// <summary>
        /// All three builders delegate here, so InitialData, DesignData and the module command
        /// currently give the same result: the first run creates a default part, and later runs
        /// rewrite the existing one.
        /// </summary>
        private void WritePart (ICustomXmlStore store)
            {
            // create or retrieve our part
            var part = store.GetCustomXmlPart<JalneTroRegulationsDocumentPart> () ?? new JalneTroRegulationsDocumentPart (); // retrieve

            store.UpdateOrCreateCustomXmlPart (part); // we write into the cache to have all function modules of the pipeline to see it
            }
        #endregion
        }
    }
