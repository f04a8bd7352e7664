using JetBrains.Annotations;
using JalneTro.Core.Repository.DataTable;
using System;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Used while synchronization for easy data access during the synchronization. <br />
    /// This object contains an open transaction to the local database. <br />
    /// Committing the transaction is done by the <see cref="OfflineService"/>, means that user must <b>NEVER</b> call these methods directly.
    /// </summary>
    /// <see cref="AbstractClientChangeTransaction{AbstractClientDatabaseContext}"/>
    public interface IClientChangeTransaction : IDisposable
    {
        /// <summary>
        /// Inserts or updates a <see cref="IProxyDataObject{TId}"/> object in the local database.
        /// </summary>
        /// <typeparam name="TDataObject">The object to save</typeparam>
        /// <typeparam name="TId">The type of the dataobjects unique key</typeparam>
        /// <param name="dataObject">The object to save or update</param>
        void InsertOrUpdate<TDataObject, TId>([NotNull] TDataObject dataObject)
            where TDataObject : class, IProxyDataObject<TId>, new()
            where TId : struct;

        /// <summary>
        /// Deletes a <see cref="IProxyDataObject{TId}"/> object in the local database.
        /// </summary>
        /// <typeparam name="TDataObject">The type of the object to delete</typeparam>
        /// <typeparam name="TId">The type of the dataobjects unique key</typeparam>
        void Delete<TDataObject, TId>(TId id)
            where TDataObject : class, IProxyDataObject<TId>, new()
            where TId : struct;
        /// <summary>
        /// Use this method to persist the synchronized data. <br />
        /// Only <b>AFTER</b> this method was called the OfflineService commits the transaction to the database. <br />
        /// Until this method is called all changes will be <b>DROPPED</b>.
        /// </summary>
        void Complete();

        /// <summary>
        /// Called by the OfflineService after completion of the sync and completeting the transaction. <br />
        /// Used by the OfflineService in cases where a validation between client and server is needed and must be made before persisting the changes.
        /// </summary>
        void Validate();

        /// <summary>
        /// Called internaly by the OfflineService after a new transaction is opened in order to publish the sync operations to the Document Plattform.
        /// </summary>
        void PushChanges();

        /// <summary>
        /// Called by the OfflineService to send messages to the UI Plattform after persisting the changes. <br />
        /// Used in cases when a list needs to be refreshed after synchronization.
        /// </summary>
        void PublishChanges();
    }
}
