/*
 * Declares the handler signature for sync progress events that carry ProxyDataSyncProgressArgs.
 */
using System;

namespace JalneTro.Core.Repository.DataTable
{
    public delegate void ProxyDataSyncProgressHandler(Object sender, ProxyDataSyncProgressArgs e);
}
