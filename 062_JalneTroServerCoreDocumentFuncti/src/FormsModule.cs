using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Scripting;
using JalneTro.Security.Cryptography;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Validation;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Profile = JalneTro.Shared.DocumentFunction.Profile;

namespace JalneTro.Server.CoreDocumentFunctions.Forms
{
    /// <summary>
    /// Functionmodule, defining all fields for the document.
    /// </summary>
    [Export(typeof(IServerFunctionModule))]
    [ModuleExport("Server.Forms", typeof(IServerFunctionModule))]
    public class FormsModule : BaseDocumentFunctionModule, IServerFunctionModule
    {
        /// <summary>
        /// The name of the module.
        /// </summary>
        public const string ModuleName = "Forms";

        /// <summary>
        /// Regex to check for inclusion of global configuration values (in whole configuration).
        /// </summary>
        protected readonly Regex GlobalConfigurationRegex = new Regex(@"\{\[(?<id>.+?)\]\}");

        #region Properties

        /// <summary>
        /// The unique identifier for this module.
        /// </summary>
        public override Guid Id
        {
            // A fixed Guid is parsed on every read; changing it makes stored configurations refer
            // to a module that no longer exists.
            get { return Guid.Parse("87814a91-bdea-41ae-bd1e-6576ecf1264f"); }
        }

        /// <summary>
        /// The ICON for this module
        /// </summary>
        public override int FontAwesomeIcon => 0xF14A;

        /// <summary>
        /// Gets the default configuration if the user has to fill in the configuration manually.
        /// </summary>
        /// <value>
        /// The default configuration.
        /// </value>
        public override string ConfigurationSchema
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.schema.xsd", false, typeof(FormsModule)); }
        }

        /// <summary>
        /// The name of the document function.
        /// </summary>
        public override string Name
        {
            get { return ModuleName; }
        }

        /// <summary>
        /// The display name of the document function.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.Resources.Forms_DisplayName; }
        }

        /// <summary>
        /// The description of the document function.
        /// </summary>
        public override string Description
        {
            get { return Resources.Resources.Forms_Description; }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public override string Version => "1.0";

        /// <summary>
        /// Defines the template IDs for which this document function can be used.
        /// </summary>
        public override Guid[] MetaTemplateIds
        {
            get { return new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordLayoutTemplate.ID }; }
        }

        /// <summary>
        /// Gets the default configuration if the user does not have to fill in the configuration manually.
        /// </summary>
        public override string DefaultConfiguration
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.defaultconfig.xml", false, typeof(FormsModule)); }
        }

        #endregion

        #region OfflineMethods

        /// <summary>
        /// Execute on document create
        /// </summary>
        /// <param name="context">Create Context</param>
        /// <param name="content">Content Container</param>
        /// <param name="configuration">Configuration</param>
        /// <returns></returns>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            // A context without a command is not an error here: the step only logs a warning and
            // reports success.
            string command = GetCommand(context);
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }
            switch (command)
            {
                // Connect updates run the same path as initial data, so passed-in values are
                // checked by the generated script before the document is touched.
                case "ConnectUpdate"     :
                case "InitialData":
                case "SilentInitialData":
                    return InitData(context, content, configuration);

                case "DesignData":
                    return OnDesignDataCommand(context, content, configuration);
            }
            // Unknown commands are logged and still return OK, so new pipeline commands never fail
            // this module.
            Trace.WriteLine(Name + ": Command '" + command + "' not handled");
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Sets the initial fields data.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="content">The content.</param>
        /// <param name="configuration">The configuration XML code.</param>
        /// <returns>The result of this step.</returns>
        private ExecutionResult InitData(CreationContext context, ContentContainer content, string configuration)
        {
            var deserializationResult = DeserializeConfigurationValidate(configuration);
            // Any deserialization or model error stops here, before connect values and scripts run.
            if (deserializationResult.GetResultType() == ExecutionResultType.Error)
            {
                return deserializationResult;
            }

            // Handle Connect
            var formsConfiguration = deserializationResult.Value;
            // Connect values must be loaded before the script is generated and run, because
            // getValue reads the raw values of the same field objects.
            deserializationResult.Merge(LoadConnectArguments(context, formsConfiguration));
            var generator = new FormsValidationGenerator();
            // Generation throws InvalidOperationException when a condition breaks the identifier
            // or dependency rules, so a bad rule aborts this step instead of returning a result.
            var validationCode = JavascriptEnvironment.ParseExpression(generator.Generate(formsConfiguration));
            // ToDictionary throws on two fields with the same Id, so duplicate ids fail here.
            var fieldsById = formsConfiguration.GetAllBaseElements().OfType<BaseField>().ToDictionary(b => b.Id);
            // Unknown ids report (false, null), which the API object turns into JavaScript
            // undefined rather than null.
            var apiObject = new FormsApiObject(id => fieldsById.TryGetValue(id, out var field) ? (true, field.GetRawValue()) : (false, (object)null), (id, isValid) =>
           {
               // Only failures are recorded, and only for known fields; a valid result or an
               // unknown id adds nothing.
               if (!isValid && fieldsById.TryGetValue(id, out var field))
               {
                   deserializationResult.AddError("Forms.Validation.Field", $"The field '{id}' has an invalid value '{field.ValueAsString}': {field.ValidationMessage}");
               }
           });
            // oo_validateAll is the function emitted last by the generator; it returns the AND of
            // all per-field results, and true when no field has conditions.
            if (!JavascriptEnvironment.CallMethod<bool>("oo_validateAll", apiObject, validationCode))
            {
                // This error is added in addition to the per-field errors already reported through
                // setValid.
                deserializationResult.AddError("Forms.Validation.Overall", "The overall validation of input values failed.");
            }

            //Only update document when there were no errrors
            if (deserializationResult.GetResultType() == ExecutionResultType.OK)
            {
                //Handle Fields -> Liquid / Content
                UpdateDocumentPart(content, formsConfiguration);
            }

            return deserializationResult;
        }

        /// <summary>
        /// Module specific validation step, for example checking for xml validation errors.
        /// </summary>
        /// <param name="configuration">The current module configuration.</param>
        public override ExecutionResult ModuleSpecificValidation(string configuration)
        {
            var configurationValidation = ValidateThroughDeserialization<FormsConfiguration>(configuration);

            // *** Validate against model
            var moduleSpecificResults = configurationValidation.Value?.Validate();

            // The regex matches text such as "{[name]}" anywhere in the raw XML, including inside
            // values, and only adds an informational note.
            if (GlobalConfigurationRegex.IsMatch(configuration))
            {
                moduleSpecificResults?.AddInfo("GlobalConfigInForms", $"Global configuration values are not supported in the designer view");
            }
            // The comparison with true covers a null value when deserialization failed.
            if (configurationValidation.Value?.GetAllBaseElements().Any(e => e is BaseField baseField && baseField.IsHidden) == true)
            {
                // moduleSpecificResults is not null here, because the condition above only holds
                // when the configuration deserialized.
                moduleSpecificResults.AddInfo("HiddenFieldsInForms", $"Hidden fields are not supported in the designer view.");
            }

            return configurationValidation.MergeIfNotNull(moduleSpecificResults);
        }

        /// <summary>
        /// Get UI to pass values online and submit again
        /// </summary>
        /// <param name="lcid">The language code identifier.</param>
        /// <param name="platform">The target platform to generate the UI for.</param>
        /// <param name="keyContainer">Cryptographic Keys</param>
        /// <param name="errors">The errors explaining why the UI could not be generated.</param>
        /// <param name="pages">The pages.</param>
        /// <param name="configuration">The configuration to use</param>
        /// <param name="profile">The profile.</param>
        /// <returns></returns>
        public override bool TryGetWizardUI(string configuration, Profile profile, int lcid, ConnectWizardTargetPlatform platform, KeyContainer keyContainer, IList<ConnectWizardError> errors, out IEnumerable<ConnectWizardPage> pages)
        {
            if (platform == ConnectWizardTargetPlatform.Web)
            {
                // ThrowOnError(false) is applied to the deserialization result before the page is
                // built from its value.
                var wizardPage = FormsWizardPageFactory.FromConfig(DeserializeConfigurationValidate(configuration).ThrowOnError(false).Value);
                pages = new[]
                {
                    new ConnectWizardPage
                    {
                        // The page type is prefixed with the module name so the browser side can
                        // route the XML to this module.
                        Configuration = XmlHelper.Serialize(wizardPage),
                        Type = Name + ":application/xml"
                    }
                };
                return true;
            }
            // Every platform other than the web browser falls back to the base implementation.
            return base.TryGetWizardUI(configuration, profile, lcid, platform, keyContainer, errors, out pages);
        }

        /// <summary>
        /// Get Data Part From the Configuration
        /// </summary>
        /// <param name="formsConfiguration">The forms configuration.</param>
        /// <returns></returns>
        protected static CustomContentSection GetFormsPartFromConfig(FormsConfiguration formsConfiguration)
        {
            // The section name must equal ModuleName, because UpdateDocumentPart finds and
            // replaces the old section by that name.
            var customContentSection = new CustomContentSection { Name = ModuleName };

            // Non-field elements are skipped, so only fields become data nodes, in configuration
            // order.
            var allFields = formsConfiguration.GetAllBaseElements().OfType<BaseField>();
            foreach (var field in allFields)
            {
                customContentSection.DataNodes.Add(field.ToCustomDataNode());
            }
            return customContentSection;
        }

        /// <summary>
        /// Deserializes the configuration, validates it and returns the result including the deserialized configuration.
        /// </summary>
        /// <param name="configuration">The configuration XML code.</param>
        /// <returns>The execution result including the deserialized configuration.</returns>
        protected static ExecutionResult<FormsConfiguration> DeserializeConfigurationValidate(string configuration)
        {
            var deserializationResult = XmlHelper.Deserialize<FormsConfiguration>(configuration);
            // Model validation runs only when deserialization produced a value; otherwise the
            // deserialization errors are returned alone.
            var validationResult = deserializationResult.Value?.Validate();
            return deserializationResult.MergeIfNotNull(validationResult);
        }

        /// <summary>
        /// Updates the document part.
        /// </summary>
        /// <param name="content">The content container.</param>
        /// <param name="formsConfiguration"> The configuration</param>
        protected static void UpdateDocumentPart(ContentContainer content, FormsConfiguration formsConfiguration)
        {
            var storeManager = content.GetCurrentTemplateData<ICustomXmlStore>();

            var part = storeManager.GetCustomXmlPart<JalneTroDocumentPart>();
            // Sections are read from the part before the list is changed, and content is rebuilt
            // from them afterwards.
            part.CreateSections();

            // Removing the previous Forms section first keeps exactly one such section after
            // repeated runs.
            var oldSection = part.Sections.FirstOrDefault(s => s.Name == ModuleName);
            if (oldSection != null)
            {
                part.Sections.Remove(oldSection);
            }
            var newSection = GetFormsPartFromConfig(formsConfiguration);
            part.Sections.Add(newSection);

            part.CreateContent();

            // The part and the store are written back explicitly; changes to the local objects
            // alone are not kept.
            storeManager.UpdateOrCreateCustomXmlPart(part);

            content.SetCurrentTemplateData(storeManager);

        }

        #endregion

        #region OnlineMethods
        /// <summary>
        /// Loads the connect arguments if there are any.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="targetConfiguration">The target configuration.</param>
        /// <returns>A execution result containing warnings of invalid field inputs.</returns>
        protected ExecutionResult LoadConnectArguments(CreationContext context, FormsConfiguration targetConfiguration)
        {
            // ToDictionary throws when the same argument key is passed twice.
            var connectDict = context.GetConnectArgumentsFor(this)?.ToDictionary(k => k.Item1, k => k.Item2);
            ExecutionResult result = ExecutionResult.OK();
            // With no connect arguments, all fields keep their configured values and no error is
            // raised.
            if (connectDict != null && connectDict.Count > 0)
            {
                foreach (var field in targetConfiguration.GetAllBaseElements().OfType<BaseField>())
                {
                    // TryRemove consumes each matched key, so whatever is left in the dictionary
                    // after the loop is a key that matches no field.
                    if (connectDict.TryRemove(field.Id, out var connectValue))
                    {
                        try
                        {
                            // Only FormatException and InvalidOperationException are turned into
                            // result errors; any other exception from SetStringValue propagates.
                            field.SetStringValue(connectValue);
                        }
                        catch (FormatException ex)
                        {
                            result.AddError("Forms.Connect.FormatException", $"The value '{connectValue}' for '{field.Id}' does not have correct form: {ex.Message}", exception: ex);
                        }
                        catch (InvalidOperationException ex)
                        {
                            result.AddError("Forms.Connect.InvalidValue", $"The value '{connectValue}' for '{field.Id}' is not valid: {ex.Message}", exception: ex);
                        }
                    }
                    else
                    {
                        // A configured field with no passed value keeps its configured value; this
                        // is only traced.
                        Trace.WriteLine(Name + ": No connect value passed for field '" + field.Id + "', keeping configured value");
                    }
                }
                if (connectDict.Count > 0)
                {
                    // Leftover keys are listed in one error, for example "a, b".
                    result.AddError("Forms.Connect.InvalidKey", "The following form fields are not configured and cannot be passed: " + string.Join(", ", connectDict.Keys));
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the current config even if it is a Connect command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="content">The content.</param>
        /// <param name="configuration">The configuration XML code.</param>
        /// <returns>The result of this step.</returns>
        protected ExecutionResult OnDesignDataCommand(CreationContext context, ContentContainer content, string configuration)
        {
            var deserializationResult = DeserializeConfigurationValidate(configuration);
            if (deserializationResult.GetResultType() == ExecutionResultType.Error)
            {
                return deserializationResult;
            }
            // Design data skips script validation and always writes the document part, even when
            // loading the connect values reported errors.
            deserializationResult.Merge(LoadConnectArguments(context, deserializationResult.Value));
            UpdateDocumentPart(content, deserializationResult.Value);
            return deserializationResult;
        }

        #endregion
    }
}
