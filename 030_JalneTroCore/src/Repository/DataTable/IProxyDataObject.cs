/*
 * Declares the contracts for proxy data: each object has a non-nullable value-type Id and a ulong
 * RowVersion, and raises PropertyChanged. A table loads, persists and synchronizes with
 * IProgress<int> reporting, and exposes a four-step sync transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JalneTro.Core.Repository.DataTable
{
    public interface IProxyDataObject<TId> : INotifyPropertyChanged where TId : struct
    {
        TId Id { get; set; }

        ulong RowVersion { get; set; }
    }

    public interface IProxyDataTable
    {
        void Load();

        void Persist();

        void Synchronize(IProgress<int> progress);

        int QueryPendingChanges();

        IProxyDataTableSyncTransaction SyncTransaction { get; }

        ulong LatestRowVersion { get; }

        IClientChangeTransaction GetClientTransaction();
    }

    public interface IProxyDataTableSyncTransaction
    {
        void Begin();

        void Commit();

        void Validate();

        void Rollback();
    }

    /// <summary>
    /// TDataObject must be a class with a public parameterless constructor; Sort takes any
    /// enumerable of tracking actions and returns an array.
    /// </summary>
    public interface IProxyDataTableSort<TDataObject, TId> where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
    {
        DataObjectTrackingAction<TDataObject, TId>[] Sort(IEnumerable<DataObjectTrackingAction<TDataObject, TId>> unsortedList);
    }
}
