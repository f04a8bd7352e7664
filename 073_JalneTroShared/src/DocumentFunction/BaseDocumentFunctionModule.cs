/*
 * Provides the shared script and configuration handling for document functions. ExecuteScripts
 * parses the configuration and hands its root to ProceedScript. ProceedScript runs the Script
 * section repeatedly against a copy of the part's content and replaces matching results in its
 * Scripting element, stopping early once a run's output hash repeats. Each run goes straight to
 * the converter or through Convert, which splits large inputs into four parallel partitions.
 * MergeConfiguration carries script data nodes from an existing configuration into a new one, and
 * ValidateConfiguration combines a well-formedness check with the module-specific check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using JetBrains.Annotations;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Connect.Wizard;

namespace JalneTro.Shared.DocumentFunction
{
	public abstract class BaseDocumentFunctionModule : BaseFunctionModule, IDocumentFunctionModule, IDocumentFunction
	{
		/// <summary>
		/// Convert only goes parallel at AmountOfTasks * MinimumThresholdPerTask = 260
		/// CustomDataNode children or more; with 259 it stays sequential.
		/// </summary>
		private const int AmountOfTasks = 4;
		private const int MinimumThresholdPerTask = 65;

		public abstract ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration);

		public override bool IsGlobal => false;

		public virtual IEnumerable<DocumentFunctionUserCommand> UserCommands => null;

		string IDocumentFunction.Id => Id.ToString();
		/// <summary>
		/// The blank check uses the resolved configuration (argument, then global, then default),
		/// while the parsed text is the argument itself. Parsing is strict, so malformed XML
		/// becomes an error in the result, and a document without a root makes ProceedScript return
		/// OK without running anything.
		/// </summary>
		public virtual ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
		{ 
			ExecutionResult executionResult                       = ExecutionResult.OK();
			XDocument        configurationDocument                = (string.IsNullOrWhiteSpace(GetCurrentConfiguration(configuration)) == false? executionResult.MergeAndReturnValue(CreateXDocument(configuration, true), $".{Name}.ExecuteScripts"): new XDocument());
            return executionResult.Merge(ProceedScript(documentPart, command, configurationDocument?.Root));
		}

		/// <summary>
		/// Copies each CustomDataNode under a Script element of the source into the target's first
		/// Script element, creating one under the target root when none exists. A node is added
		/// only if no node with its id is already there, so target entries win and duplicate ids
		/// within the source are added once.
		/// </summary>
		private static void MergeScriptNodesConfig(XDocument targetDocument, XDocument scriptNodesToCopy)
		{
			var scriptNodeList = scriptNodesToCopy.Descendants("Script").Descendants("CustomDataNode").ToList();
			if (!scriptNodeList.Any()) return;

			var configNode = targetDocument.Descendants("Script").FirstOrDefault();
			if(configNode == null)
			{
				configNode = new XElement("Script");
				targetDocument.Root?.Add(configNode);
			}

			foreach (XElement dataNode in scriptNodeList)
			{
				if (configNode.Descendants("CustomDataNode").
					Any(x => (string)x.Attribute("id") == (string)dataNode.Attribute("id")) == false)
				{
					configNode.Add(dataNode);
				}
			}
		}

		/// <summary>
		/// Runs the configuration's Script section against the part's content up to |depth| times
		/// and stores the outputs under the content's Scripting element, created when missing;
		/// CreateSections follows the loop. A null part or configuration, or a depth below 1,
		/// returns OK with no changes.
		/// </summary>
		public static ExecutionResult ProceedScript(JalneTroDocumentPart documentPart, string command, XElement configuration, int depth = 2)
		{
			ExecutionResult executionResult = ExecutionResult.OK();
			if (documentPart == null
				|| configuration == null
				|| depth < 1)
			{
				return executionResult;
			}

			XElement customDataScript = configuration.XPathSelectElement("//Script");
			if(customDataScript == null)
			{
				return executionResult;
			}

			// Find Depth
			int scriptDepth = depth;
			// A parseable depth attribute replaces the argument; a negative value selects
			// sequential conversion, a positive one allows parallel conversion, and the absolute
			// value is the run count.
			var depthAttr = customDataScript.Attribute("depth");
			if (depthAttr != null &&
				int.TryParse(depthAttr.Value, out var parsedScriptDepth))
			{
				// The cap below only limits positive values: depth="50" gives 20 runs, depth="-50"
				// stays -50 and gives 50 sequential runs, and 0 skips the loop.
				scriptDepth = parsedScriptDepth;
			}

			// Limit Depth
			scriptDepth = Math.Min(scriptDepth, 20);

			documentPart.CreateContent();
			var contentScripting = documentPart.Content.XPathSelectElement("//Scripting");
			if (contentScripting == null)
			{
				contentScripting = new XElement("Scripting");
				documentPart.Content.Add(contentScripting);
			}

			var dataModel = documentPart.Content;
			var parameters = new Dictionary<string, object>() { { "Cmd", command }, { "LCID", documentPart.LCID } };
			var converter = new ScriptToCustomDataPartConverter();

			string lastOutputHash = null;
			bool outputIsTheSameAsInTriesBefore = false;
			var stopwatch = new Stopwatch();
			HashSet<string> idsOfAllScriptsInThisConfiguration = null;
			/*
			 * In JalneTro 6.0 scripts have been changed to be non-deterministic, meaning that a script that is based on another 
			 * script will need one more run than the script on which it is based.
			 * Because of this change the depth of script runs is handled in a different way.
			 * Instead of defining a depth of script runs you actually can define a count of how many times a script should be run.
			 */
			for (int i = 0; i < Math.Abs(scriptDepth) && (!outputIsTheSameAsInTriesBefore); i++)
			{
				stopwatch.Restart();
				// Each run gets a fresh copy of the Script element with the current content
				// prepended, so outputs written to Scripting by earlier runs are visible to
				// scripts that depend on them.
				XElement scriptRunData = new XElement(customDataScript);
				scriptRunData.AddFirst(dataModel);

				string currentOutputHash;
				XElement executionResultFromScriptRun;
				if (scriptDepth < 0)
				{
					executionResult.AddInfo("Executing converter sequentially.", "Executing converter sequentially.");
					executionResultFromScriptRun = executionResult.MergeAndReturnValue(converter.Convert(scriptRunData, parameters, out currentOutputHash), "");
				}
				else
				{
					executionResult.AddInfo($"Executing converter IN PARALLEL ({AmountOfTasks} tasks).", $"Executing converter IN PARALLEL ({AmountOfTasks} tasks).");
					executionResultFromScriptRun = executionResult.MergeAndReturnValue(Convert(converter, scriptRunData, parameters, out currentOutputHash), "");
				}

				// The first run never matches the initial null hash; a later run whose hash equals
				// the previous one is not applied and ends the loop, so outputs A, B, B apply only
				// A and B.
				outputIsTheSameAsInTriesBefore = currentOutputHash == lastOutputHash;
				lastOutputHash = currentOutputHash;

				if (outputIsTheSameAsInTriesBefore)
				{
					stopwatch.Stop();
					var skipInfo = $"Script run number {i} (last run, because output is the same as in previous run): {stopwatch.ElapsedMilliseconds} milliseconds";
					executionResult.AddInfo(skipInfo, skipInfo);
					continue;
				}

				if (idsOfAllScriptsInThisConfiguration == null)
				{
					// The id set is created on the first run and extended on every later run, so
					// scripts that first appear in later runs are removed before adding as well.
					idsOfAllScriptsInThisConfiguration = new HashSet<string>(executionResultFromScriptRun.Elements().Select(x => (string)x.Attribute("id")));
				}
				idsOfAllScriptsInThisConfiguration.UnionWith(executionResultFromScriptRun.Elements().Select(x => (string)x.Attribute("id")));

				// Earlier results of this configuration's scripts are removed by id before the new
				// ones are added, leaving other Scripting entries untouched; an output element
				// without an id puts null in the set, which then also removes existing elements
				// without an id.
				contentScripting.Elements().Where(x => idsOfAllScriptsInThisConfiguration.Contains((string)x.Attribute("id"))).Remove();
				contentScripting.Add(executionResultFromScriptRun.Elements());
				stopwatch.Stop();
				var info = $"Script run number {i}: {stopwatch.ElapsedMilliseconds} milliseconds";
				executionResult.AddInfo(info, info);
			}

            documentPart.CreateSections();

			return executionResult;
		}

		/// <summary>
		/// Below the threshold this is one plain converter call. Otherwise CustomDataNode children
		/// are dealt round-robin into four partitions, e.g. ten nodes into groups of 3, 3, 2 and 2
		/// (nodes 0, 4 and 8 in the first). Each task converts its own document holding a root with
		/// the input's name and attributes, the DataModel child if present, and its partition.
		/// </summary>
		private static ExecutionResult<XElement> Convert(ScriptToCustomDataPartConverter converter, XElement input, Dictionary<string, object> parameters, out string currentOutputHash)
		{
			ExecutionResult executionResult = ExecutionResult.OK();
			var customDataNodesInContent = input.Elements("CustomDataNode");
			var customDataNodes = customDataNodesInContent as XElement[] ?? customDataNodesInContent.ToArray();
			if (customDataNodes.Length < AmountOfTasks * MinimumThresholdPerTask)
			{
				Trace.WriteLine($"Only {customDataNodes.Length} CustomDataNodes - transforming sequentially because of minimum threshold of {MinimumThresholdPerTask} per task.");
				return converter.Convert(input, parameters, out currentOutputHash).Merge(executionResult);
			}

			Trace.WriteLine($"Processing {customDataNodes.Length} CustomDataNodes...");

			XElement dataModel = input.Element("DataModel");
			var rootElementDefinition = $"<{input.Name} {string.Join(" ", input.Attributes().Select(f => f.Name + "=\"" + f.Value + "\""))}></{input.Name}>";

			// Prepare groups for tasks
			var partitions = new List<XElement>[AmountOfTasks];

			for (int i = 0; i < partitions.Length; i++)
			{
				partitions[i] = new List<XElement>();
			}

			var tasks = new Task<ExecutionResult<XElement>>[partitions.Length];

			// Distribute content of content list to each group in turn
			for (int i = 0; i < customDataNodes.Length; i++)
			{
				var partitionNumber = i % partitions.Length;
				partitions[partitionNumber].Add(customDataNodes[i]);
			}

			// Process each group in it's own task
			for (int i = 0; i < partitions.Length; i++)
			{
				XDocument doc = XDocument.Parse(rootElementDefinition);
				doc.Root?.Add(dataModel, partitions[i]);
				var taskNumber = i + 1;
				tasks[i] = new Task<ExecutionResult<XElement>>(() =>
				{
					var stopwatchTask = Stopwatch.StartNew();
					var taskResult = converter.Convert(doc.Root, parameters, out var taskOutputHash);
					Trace.WriteLine($"- Task {taskNumber}: {stopwatchTask.ElapsedMilliseconds}ms");
					return taskResult;
				});
				tasks[i].Start();
			}

			Task.WaitAll(tasks);

			// Merge all results from all tasks together
			const string parsedCustomContentSection = @"<CustomContentSection></CustomContentSection>";

			XElement outputCustomDataPart = XElement.Parse(parsedCustomContentSection);
			// Outputs are concatenated in task order, not input order, and each task's messages
			// are merged into the result; the hash covers this merged section, since per-task
			// hashes are discarded.
			outputCustomDataPart.Add(tasks.SelectMany(f => executionResult.MergeAndReturnValue(f.Result, "").Elements()));

			currentOutputHash = HashingExtension.HashString(outputCustomDataPart.ToString());
			return ExecutionResult.OK(outputCustomDataPart).Merge(executionResult);
		}

		public virtual bool TryGetWizardUI(string configuration,
										   Profile profile,
										   int lcid,
										   ConnectWizardTargetPlatform platform,
										   KeyContainer keyContainer,
										   IList<ConnectWizardError> errors,
										   out IEnumerable<ConnectWizardPage> pages)
		{
			pages = null;
			return false;
		}

		/// <summary>
		/// An empty side returns the other unchanged. Otherwise both are parsed leniently, where
		/// invalid XML adds a warning and yields an empty document, and the result is the new
		/// configuration plus the existing one's script data nodes whose id it lacks.
		/// </summary>
		public virtual ExecutionResult<string> MergeConfiguration([CanBeNull] string existingConfig, [NotNull] string configToMerge, ChainBuildingContext context)
		{
			if(string.IsNullOrEmpty(configToMerge)) return ExecutionResult<string>.OK(existingConfig);
			if(string.IsNullOrEmpty(existingConfig)) return ExecutionResult<string>.OK(configToMerge);

			ExecutionResult executionResult = ExecutionResult.OK();
			XDocument configDoc = executionResult.MergeAndReturnValue(CreateXDocument(configToMerge), "");


			// Copy the unchangeble Script Node from Existing config
			// Copying this part allows to manage the script on each document function
			XDocument existingConfigDoc      = executionResult.MergeAndReturnValue(CreateXDocument(existingConfig), "");
			MergeScriptNodesConfig(configDoc, existingConfigDoc);
			return ExecutionResult<string>.OK(configDoc.ToString()).Merge(executionResult);
		}

		/// <summary>
		/// Validates the xml configuration.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		public virtual ExecutionResult ValidateConfiguration(string configuration)
		{
			ExecutionResult executionResult = ExecutionResult.OK();
			// Both checks always run, even when the XML is malformed, and their messages are
			// merged under the given labels.
			executionResult.Merge(ValidateXml(configuration), $"XML validation");
			executionResult.Merge(ModuleSpecificValidation(configuration), "Specific validation");
			return executionResult;
		}

		protected static ExecutionResult<ConfigurationDeserializationType> ValidateThroughDeserialization<ConfigurationDeserializationType>(string configuration) where ConfigurationDeserializationType : class
		{
			return XmlHelper.Deserialize<ConfigurationDeserializationType>(configuration);
		}

		internal ExecutionResult ValidateXml(string configuration)
		{
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// Any exception, including the one for empty input without a root element, becomes
				// an error result carrying its message.
				doc.LoadXml(configuration);
			}
			catch (Exception ex)
			{
				return ExecutionResult.Error($"Exception while validating if the configuration is well formed XML: {ex.Message}", ex.Message);
			}
			return ExecutionResult.OK();
		}
	}
}
