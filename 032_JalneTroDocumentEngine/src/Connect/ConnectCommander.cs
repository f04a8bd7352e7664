/*
 * Turns a document-creation result into a connect command context and runs a list of named connect
 * commands against it. A context is built from the pipeline's creation context. Delegate then
 * resolves each command into an implementation, copies its parameters over, runs it and sums the
 * execution results into the context's ConnectCommandResult. For several batch entries, the first
 * command must be a batch command that folds all contexts into one, and the remaining commands
 * then run on that single context; otherwise the contexts are only merged. Subclasses can change
 * which commands map to which implementation.
 */
namespace JalneTro.DocumentEngine.Connect {
  using global::JalneTro.DocumentEngine.Pipeline;
  using TemplatePipeline = global::JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
  using global::JalneTro.Shared.Connect;
  using global::JalneTro.Shared.DocumentFunction;
  using global::JalneTro.Shared.NetStandard.Infrastructure;
  using global::JalneTro.Shared.Utilities;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;

  /// <summary>
  /// Subclasses extend the command mapping by overriding GetCommandImplementation, and can change
  /// the batch condition through AllowMultipleBatchEntriesWithoutMergeIfPossible.
  /// </summary>
  public abstract class ConnectCommander {
    #region Public Methods
    /// <summary>
    /// Builds the context that every command receives. When the pipeline produced no creation
    /// context, only the caller's flags and the result itself are carried, leaving document data,
    /// name, language and template fields unset.
    /// </summary>
    public ConnectCommandContext CreateConnectCommandContext(
      ExecutionResult<TemplatePipeline.CreationContext> creationContextResult,
      string connectInputPath, bool isDesignMode, bool treatWarningsAsErrors, string documentName,
      int? entryIndex, bool createConnectorResult, bool createConnectorResultOnError) {
      if (creationContextResult.Value == null) {
        return new ConnectCommandContext {
          ConnectInputFilePath = connectInputPath,
          DocumentCreationResult = creationContextResult,
          IsTemplate = true,
          IsDesignMode = isDesignMode,
          TreatWarningsAsErrors = treatWarningsAsErrors,
          EntryIndex = entryIndex,
          CreateConnectorResult = createConnectorResult,
          CreateConnectorResultOnError = createConnectorResultOnError
        };
      }
      var result = creationContextResult.Value;
      // Language, sender, template id and file name all come from this service. The file name also
      // yields the default document name and the extension: a file name of C:\out\Letter.docx
      // gives the name Letter.docx and the extension .docx.
      var documentFunctionArgs = result.GetService<IDocumentFunctionArgs>();

      return new ConnectCommandContext {
        ConnectInputFilePath = connectInputPath,
        Data = result.ResultData.Data,
        DocumentCreationResult = result.Result,
        DocumentLanguage = documentFunctionArgs.DocumentLanguageId,
        IsTemplate = true,
        MetaTemplate = System.Guid.Parse(result.SourceTemplate.MetaTemplate.Id),
        MetaTemplateConfiguration = result.SourceTemplate.MetaTemplateConfiguration,
        Sender = documentFunctionArgs.Sender,
        TemplateId = documentFunctionArgs.TemplateId,
        FullPath = documentFunctionArgs.FileName,
        DocumentName = documentName ?? Path.GetFileName(documentFunctionArgs.FileName),
        DocumentExtension = Path.GetExtension(documentFunctionArgs.FileName),
        IsDesignMode = isDesignMode,
        TreatWarningsAsErrors = treatWarningsAsErrors,
        EntryIndex = entryIndex,
        CreateConnectorResult = createConnectorResult,
        CreateConnectorResultOnError = createConnectorResultOnError
      };
    }

    public ConnectCommandContext Delegate(IEnumerable<Command> commands,
      ExecutionResult<TemplatePipeline.CreationContext> creationContextResult,
      string connectInputPath, bool isDesignMode, bool treatWarningsAsErrors, string documentName,
      int? entryIndex, bool createConnectorResult, bool createConnectorResultOnError) {
      return Delegate(commands, CreateConnectCommandContext(creationContextResult,
        connectInputPath, isDesignMode, treatWarningsAsErrors, documentName, entryIndex,
        createConnectorResult, createConnectorResultOnError));
    }

    /// <summary>
    /// Runs the commands in order on one context and returns that same context, with the summed
    /// result stored in it.
    /// </summary>
    public ConnectCommandContext Delegate(IEnumerable<Command> commands, ConnectCommandContext context) {
      ExecutionResult executionResult = ExecutionResult.OK();
      foreach (var command in commands) {
        var commandImplementation = GetCommandImplementationInternal(command);
        if (commandImplementation != null) {
          // Filter commands always run, since they carry their own predicate on the result type.
          // Any other command runs only while document creation is OK, and that check is made with
          // false passed, not with the context's TreatWarningsAsErrors flag.
          if (commandImplementation is FilterConnectCommand) {
            executionResult += commandImplementation.Execute(context);
          } else if (context.DocumentCreationResult.GetResultType(false) == ExecutionResultType.OK) {
            executionResult += commandImplementation.Execute(context);
          }
        } else {
          // An unknown command is logged and skipped, so it adds nothing to the result.
          Logger.Warning(string.Format("Unknown command: {0}", command.Name));
        }
      }

      context.ConnectCommandResult = executionResult;
      return context;
    }

    /// <summary>
    /// Handles a batch of entry contexts. It returns the single context that the remaining commands
    /// ran on, or the merged context when no batch command combined the entries.
    /// </summary>
    public ConnectCommandContext Delegate(IEnumerable<Command> commands, ConnectCommandContext[] multipleContext) {

      ExecutionResult result = ExecutionResult.OK();

      ConnectCommandContext batchLevelContext = null;
      bool isBatchLevelContext = false;

      if (multipleContext.Length > 1) {
        var firstCommand = commands.Any() ? GetCommandImplementationInternal(commands.First()) : null;

        // A batch command turns all contexts into one. Its result is checked with
        // ThrowOnError(false) and merged into the accumulator, and its value becomes the
        // batch-level context, which takes that accumulator as its ConnectCommandResult.
        if (firstCommand is IConnectBatchCommand batchConnectCommmand) {
          var batchLevelContextResult = batchConnectCommmand.Execute(multipleContext);
          batchLevelContextResult.ThrowOnError(false);
          batchLevelContext = result.MergeAndReturnValue(batchLevelContextResult);
          batchLevelContext.ConnectCommandResult = result;
          isBatchLevelContext = true;
        } else {
          // Without a batch command, the contexts are only merged into an empty content container
          // and no command runs. With the base property returning false, this branch always
          // records a BatchCommandExpectedButNotFound error.
          batchLevelContext = MergeConnectContexts(
            new TemplatePipeline.ContentContainer(null, string.Empty),
            multipleContext);

          if (commands.Any() || !AllowMultipleBatchEntriesWithoutMergeIfPossible) {
            batchLevelContext.ConnectCommandResult.AddError("BatchCommandExpectedButNotFound",
              "For commands at batch level, a merging batch command is necessary.");
          }
        }
      } else {
        // With a single entry, that context is used directly and its EntryIndex is cleared. Single
        // throws when the array is empty.
        isBatchLevelContext = true;
        batchLevelContext = multipleContext.Single();
        batchLevelContext.EntryIndex = null;
      }

      // Wherever commands run, the first one is left out via Skip(1) before the rest go to the
      // single-context Delegate.
      return !isBatchLevelContext ? batchLevelContext : Delegate(commands.Skip(1), batchLevelContext);
    }
    #endregion

    #region Protected Properties
    protected virtual bool AllowMultipleBatchEntriesWithoutMergeIfPossible { get => false; }
    #endregion

    #region Protected
    /// <summary>
    /// Maps a command to a new implementation. Filters are mapped by their type and other commands
    /// by an exact, case-sensitive name. An unmatched or null name gives null, which Delegate logs
    /// as unknown.
    /// </summary>
    protected virtual IConnectCommand GetCommandImplementation(Command command) {
      IConnectCommand commandImplementation = null;
      if (command is CommandFilter filter)
        commandImplementation = GetCommandFilterImplementation(filter);
      else {
        switch (command?.Name) {
          case "ConvertToDocument":
            commandImplementation = new ConvertToDocument();
            break;
          case "Merge":
            commandImplementation = new Merge();
            break;
          case "UpdateFieldsOnOpen":
            commandImplementation = new UpdateFieldsOnOpen();
            break;
          case "ConvertToPdf":
            commandImplementation = new ConvertToPdf();
            break;
          case "ConvertToFlatOOXml":
            commandImplementation = new ConvertToFlatOOXml();
            break;
          case "BindCustomXML":
            commandImplementation = new BindCustomXML();
            break;
        }
      }
      return commandImplementation;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Every resolved implementation, filters included, receives the command's Parameters here.
    /// </summary>
    private IConnectCommand GetCommandImplementationInternal(Command command) {
      var commandImplementation = GetCommandImplementation(command);
      if (commandImplementation != null) {
        commandImplementation.Parameters = command.Parameters;
      }

      return commandImplementation;
    }

    /// <summary>
    /// Each filter becomes a FilterConnectCommand whose predicate tests the document creation
    /// result type using the context's own TreatWarningsAsErrors flag. The exit filter's predicate
    /// always matches, and an unrecognised filter type gives null.
    /// </summary>
    private IConnectCommand GetCommandFilterImplementation(CommandFilter filter) {
      FilterConnectCommand result;
      switch (filter) {
        case OnSuccessCommandFilter _:
          result = new FilterConnectCommand("OnSuccessCommandFilter",
            predicate: (d) => d.DocumentCreationResult.GetResultType(d.TreatWarningsAsErrors) == ExecutionResultType.OK);
          break;
        case OnErrorCommandFilter _:
          result = new FilterConnectCommand("FilterConnectCommand",
            predicate: (d) => d.DocumentCreationResult.GetResultType(d.TreatWarningsAsErrors) == ExecutionResultType.Error);
          break;
        case OnCancelCommandFilter _:
          result = new FilterConnectCommand("OnCancelCommandFilter",
            predicate: (d) => d.DocumentCreationResult.GetResultType(d.TreatWarningsAsErrors) == ExecutionResultType.Cancelled);
          break;
        case OnExitCommandFilter _:
          result = new FilterConnectCommand("OnExitCommandFilter",
            predicate: (d) => true);
          break;
        default:
          return null;
      }
      // Nested commands are resolved through the same path, so filters can contain further
      // filters.
      result.Commands = filter.Commands.Select(c => GetCommandImplementationInternal(c)).ToList();
      return result;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Combines entry contexts into one for a batch. Identity fields come from the first context,
    /// the template id is built from empty GUIDs, and results and flags are folded over all
    /// entries.
    /// </summary>
    public static ConnectCommandContext MergeConnectContexts(TemplatePipeline.ContentContainer mergedDocument,
      ConnectCommandContext[] context) {
      var contexts = context.FirstOrDefault();
      var mergedContext = new ConnectCommandContext() {
        ConnectCommandResult = ExecutionResult.OK(),
        ConnectInputFilePath = contexts?.ConnectInputFilePath,
        Data = mergedDocument,
        DocumentCreationResult = ExecutionResult.OK(),
        DocumentExtension = contexts?.DocumentExtension,
        DocumentLanguage = contexts?.DocumentLanguage ?? 0,
        DocumentLocation = contexts?.DocumentLocation,
        DocumentName = contexts?.DocumentName,
        FullPath = contexts?.FullPath,
        IsTemplate = contexts?.IsTemplate ?? true,
        IsDesignMode = contexts?.IsDesignMode ?? false,
        Sender = contexts?.Sender ?? Shared.Document.SenderType.Unkown,
        TemplateId = TemplateIds.Create(System.Guid.Empty, System.Guid.Empty),
        BindingIsDone = context.Length > 0,
        EntryIndex = null
      };

      // BindingIsDone starts true only for a non-empty array and is then ANDed, so entries true,
      // false, true give false. Results are summed and the other flags ORed, so one entry with
      // ForceSave set is enough to set it on the merged context. An empty array keeps the
      // initializer's defaults.
      foreach (var rcontext in context) {
        mergedContext.BindingIsDone &= rcontext.BindingIsDone;
        mergedContext.ConnectCommandResult += rcontext.ConnectCommandResult;
        mergedContext.CreateConnectorResult |= rcontext.CreateConnectorResult;
        mergedContext.CreateConnectorResultOnError |= rcontext.CreateConnectorResultOnError;
        mergedContext.DocumentCreationResult += rcontext.DocumentCreationResult;
        mergedContext.ForceSave |= rcontext.ForceSave;
        mergedContext.ForceWindowOnTop |= rcontext.ForceWindowOnTop;
        mergedContext.TreatWarningsAsErrors |= rcontext.TreatWarningsAsErrors;
      }

      return mergedContext;
    }
    #endregion
  }
}
