using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Connect;

namespace JalneTro.Shared.DocumentFunction
{
    /// <summary>
    /// Document function loaded as a Prism module and run against the document part.
    /// </summary>
    public interface IDocumentFunctionModule : IFunctionModule, IModule
    {
        /// <summary>
        /// Executes the registered script with the specified command and based of the specified configuration with the document content part, which contains the document content controls.
        /// <para>When the document has loaded in the editor or host application, all static function scripts are executed for a more advanced document initialization.</para>
        /// </summary>
        /// <param name="documentPart">The document content part. Contains all document content controls.</param>
        /// <param name="command">The string command, executed with one or more static functions.</param>
        /// <param name="configuration">The configuration of a static function.</param>
        /// <returns><c>true</c> if all scripts run successful; otherwise <c>false</c>.</returns>
        /// <exception cref="JalneTroScriptException">Throws occured exceptions inside the scripting engine here.</exception>
        /// <exception cref="System.IO.IOException">Throws exceptions, when the current application cannot communicate with the assembly paths of a specified script file.</exception>
        /// <exception cref="System.Xml.XmlException">Throws exception, if registered static function node <see cref="DocumentFunctionRegisterInfo"/> have invalid format.</exception>
        /// <exception cref="System.Exception">Throws all other exceptions, which were not specified in method comments.</exception>
        ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration);

        /// <summary>
        /// Gets the list of functions which can be invocked from a user.
        /// </summary>
        /// <returns>Collection of functions.</returns>
        IEnumerable<DocumentFunctionUserCommand> UserCommands { get; }

        /// <summary>
        /// Returns false when there is no wizard UI. Problems are added to errorList instead of
        /// being thrown; pages comes out as the out value.
        /// </summary>
        bool TryGetWizardUI(string configuration, 
                            Profile profile,
                            int lcid, 
                            ConnectWizardTargetPlatform platform,
                            KeyContainer keyContainer,
                            IList<ConnectWizardError> errorList,
                            out IEnumerable<ConnectWizardPage> pages);

        /// <summary>
        /// Checks a configuration string and reports through ExecutionResult.
        /// </summary>
        ExecutionResult ValidateConfiguration(string configuration);
    }
}
