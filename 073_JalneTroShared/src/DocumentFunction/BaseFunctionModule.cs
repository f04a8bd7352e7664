/*
 * Base for function modules: holds the identity and metadata each module must supply, plus
 * availability, default and global configuration state that Initialize loads from the document
 * function repository and Save writes back. Initialize with a repository must run before Save,
 * since Save reads through the stored repository. The remaining helpers resolve a configuration
 * (template, then global, then default), load embedded default configurations, parse configuration
 * text into XML results, read the first requested command and encode images as PNG.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using System.Drawing;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.Shared.DocumentFunction
{
	public abstract class BaseFunctionModule : IFunctionModule
	{
		public const string GetDesignDataXslCmd = "GetDesignData";
		public const string GetInitialDataXslCmd = "GetInitialData";
		public const string ChangeProfileDataXslCmd = "ChangeProfileData";
		public const string ChangeDocumentParameterXslCmd = "ChangeDocumentParameter";

		public abstract Guid Id { get; }
		public abstract string Name { get; }
		public abstract string Version { get; }
		public abstract string DisplayName { get; }
		public abstract string Description { get; }
		public abstract Guid[] MetaTemplateIds { get; }

		protected IDataRepositoryRegistration Repository { get; private set; }

		public virtual int FontAwesomeIcon { get; set; }

		/// <summary>
		/// Defaults until Initialize runs: available, not default, and a fixed icon code that
		/// derived modules can override.
		/// </summary>
		protected BaseFunctionModule()
		{
			this.IsDefault = false;
			IsAvailable = true;
			FontAwesomeIcon = 0xf1b2;
		}

		public virtual string ConfigurationSchema => "";
		public virtual string DefaultConfiguration => "";
		public virtual string GlobalConfiguration { get; set; }
		public virtual bool IsGlobal => true;

		/// <summary>
		/// Determines of this Document Function shall be shown in the list of possible Document Functions in the Document Editor
		/// </summary>
		public virtual bool ShowAsGlobalFunctionInEditor => false;

		public virtual int Priority => 0;

		public bool IsDefault { get; set; }
		public virtual bool IsAvailable { get; set; }
		public virtual bool IsVisibleInWindowsClientAdminList => true;

		public virtual IEnumerable<ConfigurationCommand> ConfigurationCommands => new ConfigurationCommand[0];
		public virtual bool EditableConfiguration => true;

		public virtual void Initialize(IDataRepositoryRegistration repository)
		{
			Repository = repository;
			// ToDictionary throws if two stored functions share an Id. A module missing from the
			// store is marked unavailable and keeps its current IsDefault and GlobalConfiguration;
			// a blank stored configuration also leaves GlobalConfiguration as it was.
			var functionById = repository.DocumentFunctionRepository.GetDocumentFunctions().ToDictionary(x => x.Id);
			if(!functionById.ContainsKey(this.Id))
			{
				IsAvailable = false;
				Trace.TraceError("Module {0} not found in database -> set inactive", new object[] { Name });
				return;
			}
			IDocumentFunctionData functionData = functionById[this.Id];
			IsAvailable = true;
			IsDefault = functionData.IsDefault;

			if (!string.IsNullOrWhiteSpace(functionData.Configuration))
			{
				GlobalConfiguration = functionData.Configuration;
			}
		}

		public virtual void Initialize()
		{
		}

		public virtual void Save()
		{
			// SingleOrDefault throws when more than one stored function has this Id.
			var functionData = Repository.DocumentFunctionRepository.GetDocumentFunctions().SingleOrDefault(x => x.Id == Id);
			if(functionData == null)
			{
				Trace.TraceError("Module {0} not found in database -> save not possible", new object[] { Name });
				return;
			}
			// A read-only configuration can still be saved when it equals the stored one, so
			// IsDefault gets written; any difference throws.
			if (EditableConfiguration)
			{
				functionData.Configuration = GlobalConfiguration;
			}
			else if (functionData.Configuration != GlobalConfiguration)
			{
				throw new InvalidOperationException($"Cannot save the configuration for df \"{DisplayName}\" ({Id}) as it is marked as read-only.");
			}
			functionData.IsDefault = IsDefault;
			Repository.DocumentFunctionRepository.Save(functionData);
		}

		public virtual ExecutionResult ModuleSpecificValidation(string configuration)
		{
			return ExecutionResult.OK();
		}

		protected string GetDefaultConfigurationFromResource(string embeddedConfigurationResource, bool encodeLineBreak = false, Type type = null)
		{
			// The resource is looked up in the assembly of the given type or, by default, of the
			// derived module; a missing resource yields null.
			using (var stream = (type ?? GetType()).Assembly.GetManifestResourceStream(embeddedConfigurationResource))
			{
				if (stream == null)
				{
					return null;
				}
				using (var reader = new StreamReader(stream))
				{
					string defautConfiguration = reader.ReadToEnd();

					// Example: the text &#x0A; becomes &amp;#x0A;, which one XML decode turns back
					// into the literal &#x0A; instead of a newline.
					if (encodeLineBreak)
					{
						// Because default DF configurations are published to the server when creating the DB, the configration would be passed through MOJO. Mojo removes line brakes.
						defautConfiguration = defautConfiguration.Replace("&#x0A;", "&amp;#x0A;");
					}
					return defautConfiguration;
				}
			}
		}

		protected string GetCurrentConfiguration(string templateConfiguration)
		{
			// Only null falls through: an empty template configuration is returned as is rather
			// than the global one.
			return templateConfiguration ?? this.GlobalConfiguration ?? this.DefaultConfiguration;
		}

		protected ExecutionResult<Configuration> CreateConfiguration(string configurationString, bool invalidAsError=false)
		{
			// Blank input returns null rather than an ExecutionResult, so callers must check for
			// null before reading it.
			if(string.IsNullOrWhiteSpace(configurationString))
			{
				return null;
			}

			try
			{
				var configurationAsXDocument = XDocument.Parse(configurationString);
				return ExecutionResult<Configuration>.OK(new Configuration
				{
					Id = Guid.NewGuid(),
					Name = "",
					Xml = configurationAsXDocument
				});
			}
			catch(Exception ex)
			{
				var message = $"Cannot parse configuration for function module {Id}:\n{ex.Message}";
				if (invalidAsError)
				{
					return ExecutionResult<Configuration>.Error($"{nameof(BaseFunctionModule)}.{nameof(CreateConfiguration)}", message, null, ex);
				}
				return ExecutionResult<Configuration>.OK(null).AddWarning($"{nameof(BaseFunctionModule)}.{nameof(CreateConfiguration)}", message, null, ex);
			}
		}

		protected static ExecutionResult<XDocument> CreateXDocument(string xml, bool invalidAsError = false)
		{
			try
			{
				// Null or empty text gives an empty XDocument with no root; whitespace-only text
				// goes to Parse and fails. Invalid XML becomes an error only with invalidAsError,
				// otherwise a warning plus an empty document.
				XDocument cleanXml = string.IsNullOrEmpty(xml) ?
					new XDocument() :
					XDocument.Parse(xml);
				return ExecutionResult<XDocument>.OK(cleanXml);
			}
			catch (Exception ex)
			{
				var message = $@"Xml is not valid: '{ex.Message}'";
				if (invalidAsError)
				{
					return ExecutionResult<XDocument>.Error($"{nameof(BaseFunctionModule)}.{nameof(CreateXDocument)}", message, null, ex);
				}
				return ExecutionResult<XDocument>.OK(new XDocument()).AddWarning($"{nameof(BaseFunctionModule)}.{nameof(CreateXDocument)}", message, null, ex);
				
			}
		}

		protected static string GetCommand(CreationContext context)
		{
			// Returns the first command of the IDocumentFunctionArgs service, or null when the
			// service or its commands are missing or empty.
			var argumentService = context.GetService<IDocumentFunctionArgs>();
			if (argumentService?.Commands != null &&
			    argumentService.Commands.Any())
			{
				return argumentService.Commands.First();
			}

			return null;
		}

		protected static byte[] GetPNGBytes(Image bitmap)
		{
			byte[] pngBytes;

			using (MemoryStream mem = new MemoryStream())
			{
				bitmap.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
				pngBytes = mem.ToArray();
			}
			return pngBytes;
		}
	}
}
