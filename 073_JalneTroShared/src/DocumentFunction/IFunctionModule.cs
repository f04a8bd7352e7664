using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.Shared.Repository;

namespace JalneTro.Shared.DocumentFunction
{
    /// <summary>
    /// Common base of document, global and preprocessor modules.
    /// </summary>
    public interface IFunctionModule : IModule
    {
        /// <summary>
        /// Gets the unique identifier of function module project.
        /// </summary>
        /// <value>The identifier.</value>
        Guid Id { get; }

        /// <summary>
        /// Gets the name of the function.
        /// Used for the command and window mode in the document function editor dialog.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets or sets the icon of the function.
        /// </summary>
        /// <value>Unicode of the function icon</value>
        int FontAwesomeIcon { get; set; }

        /// <summary>
        /// Gets the name of the function display in the document function selection dialog.
        /// </summary>
        /// <value>The display name.</value>
        string DisplayName { get; }

        /// <summary>
        /// Gets the description of the function.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the version of the function.
        /// </summary>
        /// <value>The version.</value>
        string Version { get; }

        /// <summary>
        /// Gets the meta template identifier.
        /// </summary>
        /// <value>The meta template identifier.</value>
        Guid[] MetaTemplateIds { get; }

        /// <summary>
        /// Gets the value of the function´s default configuration .
        /// </summary>
        /// <value>The value of the function´s default configuration.</value>
        string DefaultConfiguration { get; }

        /// <summary>
        /// Schema text for the configuration.
        /// </summary>
        string ConfigurationSchema { get; }

        string GlobalConfiguration { get; set; }

        bool IsAvailable { get; set; }

        bool IsDefault { get; set; }

        bool IsGlobal { get; }

        bool ShowAsGlobalFunctionInEditor { get; }

        int Priority { get; }

        bool EditableConfiguration { get; }

        bool IsVisibleInWindowsClientAdminList { get; }

        /// <summary>
        /// Gives the module its repositories; called during setup.
        /// </summary>
        void Initialize(IDataRepositoryRegistration repository);

        IEnumerable<ConfigurationCommand> ConfigurationCommands { get;  }

        /// <summary>
        /// Writes changed settings such as GlobalConfiguration back.
        /// </summary>
        void Save();
    }
}
