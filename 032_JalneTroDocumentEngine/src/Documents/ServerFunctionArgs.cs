using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using System;
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using JalneTro.DocumentEngine;

namespace JalneTro.DocumentEngine.Documents
{
    #region ServerFunctionArgs

    /// <summary>
    /// Server side implementation of the JalneTro.Shared.DocumentFunction.IServerFunctionArgs interface
    /// </summary>
    [DataContract]
    public class ServerFunctionArgs : DocumentFunctionArgs, JalneTro.Shared.DocumentFunction.IServerFunctionArgs
    {
        #region Ctor

        /// <summary>
        /// Constructor, needed for deserialization
        /// </summary>
        public ServerFunctionArgs()
        {
        }

        #endregion Ctor

        #region JalneTro.Shared.DocumentFunction.IServerFunctionArgs members

        /// <summary>
        /// The main tenant id under which the calling tenant operates.
        /// </summary>
        public Guid TenantId
        {
            // Declared without a DataMember attribute, so it is not part of the data contract.
            get;
            set;
        }

        /// <summary>
        /// The datasource id currently active for the calling tenant
        /// </summary>
        public Guid DatasourceId
        {
            get;
            set;
        }

        #endregion JalneTro.Shared.DocumentFunction.IServerFunctionArgs members
    }

    #endregion ServerFunctionArgs
}
