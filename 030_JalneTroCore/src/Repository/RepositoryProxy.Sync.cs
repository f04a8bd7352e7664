/*
 * Runs the client's synchronization with the central server and applies the server's settings
 * afterwards. TrySync and StartSyncWithTicket guard entry with the IsSyncing flag under
 * _isSynchronizingLock; the ticket path asks ConnectivityManager for a slot first and calls
 * TrySync only when one is granted. Sync does the work on a dedicated foreground thread: it syncs
 * the data set, records sync times, and on success downloads settings. It then hands the settings
 * to UpdateJalneTroSettings and UpdateJalneTroSettingsOrSetEmpty, writes error-reporting values to
 * the registry and stores the encryption key. Completion is reported through OnSynchronizeFinished
 * or SynchronizeFailedEvent, and the thread ends with cache housekeeping and an optional restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using JalneTro.Core.Classes;
using JalneTro.Core.Helper;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Print;
using JalneTro.Core.Properties;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Repository;
using JalneTro.Shared.NetStandard.Infrastructure.Progress;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Represents a repository for data synchronized with a central server and stored localy in a wrapper class
    /// </summary>
    /// <seealso cref="IRepositoryProxy" />
    /// <seealso cref="IDataRepositoryRegistration" />
    public partial class RepositoryProxy : IRepositoryProxy
    {
        /// <summary>Tries to start a syncing process of all data from server.</summary>
        /// <param name="logWarningIfSyncIsRejected">Whether the attempt to start a sync should be logged as a warning if it was rejected becasue a sync is already going on.</param>
        /// <param name="isInitialSync">Whether it is the very first sync on the client immediately after program start.</param>
        /// <returns>Whether the syncing process could be started (will be refused if there already is an ongoing sync process).</returns>
        public bool TrySync(bool logWarningIfSyncIsRejected = true, bool isInitialSync = false)
        {
            // The check and the set happen under one lock, so two concurrent callers cannot both
            // see IsSyncing as false and both start a sync.
            lock (_isSynchronizingLock)
            {
                if (IsSyncing)
                {
                    if (logWarningIfSyncIsRejected)
                        Logger.Log(
                                   "It has been tried to start a sync while there is an ongoing sync. This situation might be handled incorrectly." +
                                   $"\nStack trace:\n{Environment.StackTrace}", Category.Warn, Priority.High);
                    // A rejected call returns false without touching the flag, so the running sync
                    // keeps ownership of it.
                    return false;
                }

                // Within this file IsSyncing is set back to false only in the sync thread's
                // exception handler.
                IsSyncing = true;
            }

            // Sync is called outside the lock and only starts a thread, so TrySync returns true as
            // soon as that thread has been launched, not when the sync completes.
            Sync(isInitialSync);
            return true;
        }

        /// <summary>Tries to start a connectivity Manager, that retrieves a syncTicket via queue</summary>
        /// <param name="logWarningIfSyncIsRejected">Whether the attempt to start a sync should be logged as a warning if it was rejected becasue a sync is already going on.</param>
        /// <param name="isInitialSync">Whether it is the very first sync on the client immediately after program start.</param>
        /// <returns>Whether the startSyncWithTicket could be started (will be refused if there already is an ongoing sync process).</returns>
        public bool StartSyncWithTicket(bool logWarningIfSyncIsRejected = true, bool isInitialSync = false)
        {
            // This only checks the flag and does not set it. The flag is set later by TrySync,
            // which repeats the check under the same lock once the ticket allows a sync.
            lock (_isSynchronizingLock)
            {
                if (IsSyncing)
                {
                    if (logWarningIfSyncIsRejected)
                        Logger.Log(
                                   "It has been tried to start a sync while there is an ongoing sync. This situation might be handled incorrectly." +
                                   $"\nStack trace:\n{Environment.StackTrace}", Category.Warn, Priority.High);
                    return false;
                }
            }

            // Without a connection no ticket can be requested, so the method reports false and
            // queues nothing.
            if (!ConnectivityManager.Connect())
            {
                return false;
            }

            // The ticket request runs on the thread pool. The true returned below means only that
            // the connection succeeded and the request was queued, not that a sync was started.
            Task.Run(() =>
                     {
                         try
                         {
                             var syncTicket = ConnectivityManager.GetSyncTicket();
                             // When the server grants a slot, the regular TrySync path is taken.
                             // It can still be rejected if another sync began in the meantime.
                             if (syncTicket.CanSync)
                             {
                                 TrySync(logWarningIfSyncIsRejected, isInitialSync);
                             }
                             else
                             {
                                 // When the server is busy, the sync timer is moved to the
                                 // server's expected time. A progress event then shows the number
                                 // of waiting clients and that time.
                                 _synchronizationTimer.SetTimeToRetrySync(syncTicket.ExpectedSyncTimeUtc);
                                 SynchronizeProgressEvent?.Invoke(this,
                                                                  new ProxyDataSyncProgressArgs(1, 0, string.Format(Resources.ServerBusyWaiting, syncTicket.WaitingClients, syncTicket.ExpectedSyncTimeUtc.ToLocalTime() /* to display in clients local date and time (instead of UTC)*/), true, true));
                             }
                         }
                         catch (Exception e)
                         {
                             // Exceptions from the ticket request are only logged. The caller has
                             // already received true and gets no other signal.
                             Logger.Log("GetSyncTicket failed with: " + e.ToMessageStack(), Category.Exception, Priority.High);
                         }
                     });
            return true;
        }

        /// <summary>Synchronizes all data from server.</summary>
        /// <param name="isInitialSync">Whether it is the very first sync on the client immediately after program start.</param>
        private void Sync(bool isInitialSync)
        {
            // InitializeProgress(false) runs on the caller's thread, before the sync thread
            // exists.
            if (!isInitialSync) // for initial sync we already show the progress, because otherwise, nothing seems to be happening after app start up.
                InitializeProgress(false);

            var syncThread = new Thread(() =>
                                        {
                                            // LastSucceededSyncTime still at DateTime.MinValue
                                            // means no sync has ever succeeded. That case counts
                                            // as the initial data sync and is passed to every
                                            // OnSynchronizeFinished call below.
                                            var isInitialDataSync = LastSucceededSyncTime == DateTime.MinValue;
                                            // make sure to publish a progress event even if the sync immediately terminates
                                            SynchronizeProgressEvent?.Invoke(this, new ProxyDataSyncProgressArgs(1, 0, "init sync", false, false));
                                            // Both branches of this check end in
                                            // OnSynchronizeFinished, unless the catch below
                                            // handles an exception instead.
                                            if (ConnectivityManager.Connect())
                                            {
                                                // A read-only connection that has synced before does
                                                // not run a full sync. It only asks whether the
                                                // server has newer data and reports that answer in
                                                // place of a sync result.
                                                if (!isInitialDataSync && ConnectivityManager.IsReadonly)
                                                {
                                                    Trace.TraceInformation("Readonly-OneWay Check with Service: {0}", JalneTroEnvironment.ConfigValueForServiceUrl);
                                                    // The result of HasServerNewData goes to
                                                    // OnSynchronizeFinished as its third argument, where
                                                    // the other paths pass whether the sync succeeded.
                                                    bool hasUpdates = _proxyDataSet.HasServerNewData();
                                                    HasLastSyncSucceeded = true;
                                                    if (isInitialDataSync)
                                                    {
                                                        LastSucceededSyncTime = DateTime.Now;
                                                    }

                                                    OnSynchronizeFinished(this, isInitialDataSync, hasUpdates, RestartAfterSync);
                                                    // This return skips the blob swap, InsertCacheMarker
                                                    // and the restart check at the end of the thread.
                                                    return;
                                                }
                                                try
                                                {
                                                    // The inner try/finally makes sure SyncFinished and
                                                    // LastSyncTime run even when StartSync or
                                                    // Synchronize throws. The exception then reaches the
                                                    // outer catch.
                                                    try
                                                    {
                                                        // The flag is cleared first, so an exception from
                                                        // StartSync or Synchronize leaves it false when the
                                                        // finally block reads it.
                                                        HasLastSyncSucceeded = false;
                                                        ConnectivityManager.StartSync();
                                                        Trace.TraceInformation("Sync with Service: {0}", JalneTroEnvironment.ConfigValueForServiceUrl);
                                                        // Synchronize reports success as its return value. A
                                                        // false result leads to the failure branch below
                                                        // without an exception.
                                                        HasLastSyncSucceeded = _proxyDataSet.Synchronize();
                                                        // The progress change is forced so listeners get an
                                                        // update right after the data sync, before the
                                                        // settings work starts.
                                                        _progress.ForceProgressChanged();
                                                        Trace.TraceInformation("SyncSucceeded: " + HasLastSyncSucceeded);
                                                        if (HasLastSyncSucceeded)
                                                        {
                                                            // no exception on sync - use successful sync time
                                                            LastSucceededSyncTime = DateTime.Now;
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // Take the last sync time even when it has failed so that respawned clients also recognize that a sync is currently running (a sync in the past might not yet have been published in case the server got a system reset)
                                                        ConnectivityManager.SyncFinished();
                                                        // LastSyncTime is written on every attempt, while
                                                        // LastSucceededSyncTime above is written only on
                                                        // success.
                                                        LastSyncTime = DateTime.Now;
                                                        // All settings work below happens inside the finally
                                                        // block and only after a successful sync. An
                                                        // exception thrown here still reaches the outer
                                                        // catch.
                                                        if (HasLastSyncSucceeded)
                                                        {
                                                            //Cache Datasource, to enable startup without connection
                                                            var datasourceId = ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource();
                                                            // The datasource id goes to _cache under
                                                            // "Datasource" as a string. Further down,
                                                            // ObjectFileCache stores the same id again under
                                                            // "DatasourceId".
                                                            _cache.Insert("Datasource", datasourceId.ToString());

                                                            // The using block disposes the settings client after
                                                            // both the bulk request and any per-key fallback
                                                            // requests.
                                                            using (var settingsClient = WcfProxyFactory.CreateInstance<SettingWebServiceClient>())
                                                            {
                                                                // Download Error Reporting Settings and store them in registry
                                                                var errorReporter = KnownRegistryKeys.ErrorReporterHost + "," +
                                                                                    KnownRegistryKeys.ErrorReporterPort + "," +
                                                                                    KnownRegistryKeys.ErrorReporterSender + "," +
                                                                                    KnownRegistryKeys.ErrorReporterSenderPassword + "," +
                                                                                    KnownRegistryKeys.ErrorReporterAutomaticReceiver + "," +
                                                                                    KnownRegistryKeys.ErrorReporterManualReceiver;

                                                                // Assemble setting keys to be downloaded
                                                                var settingsKeys = errorReporter + 
                                                                                    ",ClientSyncInterval,ClientSyncMaxDelayAfterStart" +
                                                                                    ",DefaultUILanguage,ReadTemplateIdFromDocumentProperty,UsePrintModule"  +
                                                                                   ",ServerSkinColor,SymmetricEncryptionKey" +
                                                                                   ",CustomHelpLink,CustomHelpTitle,MetaTemplatePolicies" +
                                                                                   ",NumberOfCampaignsInOutlookAddin" + 
                                                                                   ",ConnectCommandInvokeProcess,ConnectConnectorUrlPolicies" +
                                                                                   ",SnippetHotKeys";

                                                                Trace.TraceInformation("Loading these Settings from Service: " + settingsKeys);
                                                                // Execute Wcf call
                                                                var settingsJson = settingsClient.GetSettingString(settingsKeys);

                                                                var settingsFromServer = new List<KeyValuePair<string, string>>();
                                                                // A null answer from the bulk request is taken to
                                                                // mean the server cannot serve several keys at once.
                                                                if (settingsJson != null)
                                                                {
                                                                    settingsFromServer = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(settingsJson);
                                                                }
                                                                else
                                                                {
                                                                    // Server does not (yet) support bulk retrieval
                                                                    Trace.TraceWarning("Bulk Loading of Settings not possible - roundtrip each element. Please update Service.");
                                                                    // In the fallback, each key is requested alone.
                                                                    // Every key is added to the list, even when its
                                                                    // value comes back null.
                                                                    foreach (var fromServer in settingsKeys.Split(','))
                                                                    {
                                                                        var setting = settingsClient.GetSettingString(fromServer);
                                                                        settingsFromServer.Add(new KeyValuePair<string, string>(fromServer, setting));
                                                                    }
                                                                }
                                                                
                                                                Trace.TraceInformation("Settings from Service received: {0}", settingsFromServer.Count);
                                                                // The general settings are applied first, then three
                                                                // keys are cached one by one. For those three, a
                                                                // missing key overwrites the cache with an empty
                                                                // string.
                                                                UpdateJalneTroSettings(settingsFromServer);
                                                                UpdateJalneTroSettingsOrSetEmpty(settingsFromServer, "ConnectCommandInvokeProcess");
                                                                UpdateJalneTroSettingsOrSetEmpty(settingsFromServer, "ConnectConnectorUrlPolicies");
                                                                UpdateJalneTroSettingsOrSetEmpty(settingsFromServer, MetaTemplateDirectory.MetaTemplatePolicySettingsKey);

                                                                // Store error reporter setting in registry
                                                                try
                                                                {
                                                                    // The key is opened for writing and created if it
                                                                    // does not exist yet. It is then opened again,
                                                                    // because the writable handle is needed for
                                                                    // SetValue.
                                                                    if (Registry.CurrentUser.OpenSubKey(KnownRegistryKeys.PathToJalneTroKey, true) == null)
                                                                    {
                                                                        Registry.CurrentUser.CreateSubKey(KnownRegistryKeys.PathToJalneTroKey);
                                                                    }
                                       
                                                                    var jalneTroRegKey = Registry.CurrentUser.OpenSubKey(KnownRegistryKeys.PathToJalneTroKey, true);
                                                                    if (jalneTroRegKey != null)
                                                                    {
                                                                        foreach (var keyValuePair in settingsFromServer)
                                                                        {
                                                                            // Contains here tests for a substring of the joined
                                                                            // error-reporter string, and null values are skipped
                                                                            // so they cannot be written.
                                                                            if (errorReporter.Contains(keyValuePair.Key) && (keyValuePair.Value != null))
                                                                                jalneTroRegKey.SetValue(keyValuePair.Key, keyValuePair.Value);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        Trace.TraceWarning("OO seems not able to write into HKEY_CURRENT_USER\\" + KnownRegistryKeys.PathToJalneTroKey + " for ErrorReporting.");
                                                                    }
                                                                }
                                                                catch (Exception rex)
                                                                {
                                                                    // A registry failure is only traced. The sync still
                                                                    // goes on to store the encryption key and report its
                                                                    // result.
                                                                    Trace.TraceError("Exception occurred - OO seems not able to write into HKEY_CURRENT_USER\\" + KnownRegistryKeys.PathToJalneTroKey + " for ErrorReporting. Exception Message: {0} - StackTrace: {1}", rex.ToMessageStack(), rex.ToFullStackTrace());
                                                                }


                                                                // Extract encryption key from settings and store locally
                                                                var encryptionKeyAsString = settingsFromServer.FirstOrDefault(k => k.Key == "SymmetricEncryptionKey").Value;
                                                                if (!string.IsNullOrEmpty(encryptionKeyAsString))
                                                                {
                                                                    // The Base64 text is decoded and wrapped with
                                                                    // DataProtectionScope.CurrentUser. Invalid Base64
                                                                    // throws a FormatException, which the outer catch
                                                                    // handles.
                                                                    var keyContainer = KeyContainer.FromUnprotected("SymmetricEncryptionKey", Convert.FromBase64String(encryptionKeyAsString), DataProtectionScope.CurrentUser, true);
                                                                    keyContainer.StoreValue("IsAvailable", true);
                                                                    // The protected bytes are what goes into the file
                                                                    // cache, under the same "SymmetricEncryptionKey"
                                                                    // name as the key container.
                                                                    ObjectFileCache.Instance.Insert("SymmetricEncryptionKey", keyContainer.ProtectedKey.Array.ToArray());
                                                                }

                                                                // Cache current Exact Datasource Id
                                                                ObjectFileCache.Instance.Insert("DatasourceId", ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource());
                                                            }
                                                            // On success the finish event fires here, inside the
                                                            // finally block. Subscribers therefore hear of it
                                                            // before the mail signature, themes and templates
                                                            // are processed below.
                                                            OnSynchronizeFinished(this, isInitialDataSync, HasLastSyncSucceeded, RestartAfterSync);
                                                        } //HasLastSyncSucceeded
                                                    } //finally
                                                    // After a failed sync the finish event fires and the
                                                    // thread returns. That return also skips the blob
                                                    // swap, InsertCacheMarker and the restart check at
                                                    // the end.
                                                    if (!HasLastSyncSucceeded)
                                                    {
                                                        Trace.TraceWarning("LastSync failed - don't try to publish mail signatures, themes etc.");
                                                        OnSynchronizeFinished(this, isInitialDataSync, HasLastSyncSucceeded, RestartAfterSync);
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        // These steps run only after a successful sync. An
                                                        // exception from any of them goes to the catch
                                                        // below, which clears IsSyncing and raises
                                                        // SynchronizeFailedEvent.
                                                        UpdateMailSignature();
                                                        UpdateThemes();
                                                        DistributeTemplates();
                                                        // UsePrintModule is read after
                                                        // UpdateJalneTroSettings, so it already holds the
                                                        // value from this sync.
                                                        if (!RestartAfterSync && JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule)
                                                        {
                                                            // only if client will not be restarted the printer should be retrieved
                                                            PrinterHelper.GetPrinters();
                                                        }
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    // Only this handler clears IsSyncing, under the same
                                                    // lock that TrySync uses. Execution then continues
                                                    // with the blob swap and the steps after it.
                                                    Trace.TraceError("RepositoryProxy sync error: {0}", ex);

                                                    lock (_isSynchronizingLock)
                                                    {
                                                        IsSyncing = false;
                                                    }

                                                    // SynchronizeFailedEvent carries the exception. It
                                                    // is raised in place of a finish event on this path,
                                                    // unless the finish event already fired inside the
                                                    // finally block.
                                                    SynchronizeFailedEvent?.Invoke(this, new ThreadExceptionEventArgs(ex));
                                                }
                                            }
                                            else
                                            {
                                                // Connectivity failure
                                                OnSynchronizeFinished(this, isInitialDataSync, false, RestartAfterSync);
                                            }

                                            // This is reached after a failed connection, after the
                                            // catch, and after a successful sync that threw
                                            // nothing. The early returns above skip it.
                                            if (Properties.Settings.Default.SwapBlob)
                                            {
                                                var settings = Properties.Settings.Default;
                                                // The three flags for the swap are read from the
                                                // same application settings instance.
                                                BlobSwapper.SwapOut(settings.SwapBlobFlushMemory, settings.SwapBlobWaitforPendingFinalizers, settings.SettingSetProcessWorkingSize);
                                            }

                                            Trace.TraceInformation("Sync done and SynchronizedFinishedEvent already published...");
                                            InsertCacheMarker();
                                            // The restart runs last, after the finish event, the
                                            // cache marker and any blob swap.
                                            if (RestartAfterSync)
                                                ApplicationHelper.RestartJalneTro(true, null);
                                        })
            { IsBackground = false, Priority = ThreadPriority.BelowNormal, CurrentUICulture = CultureInfo.CurrentUICulture, CurrentCulture = CultureInfo.CurrentCulture };

            // The apartment state can only be set before Start.
            syncThread.SetApartmentState(ApartmentState.STA);
            syncThread.Start();
        }

        /// <summary>
        /// Caches the value of the given setting from the server, or an empty string if the server did not provide it.
        /// </summary>
        private void UpdateJalneTroSettingsOrSetEmpty(List<KeyValuePair<string, string>> all, string searchedKey)
        {
            // SingleOrDefault returns a default pair with a null key and value when the key is
            // missing. It throws if the key appears more than once, and that exception reaches the
            // sync thread's catch.
            var result = all.SingleOrDefault(x => x.Key == searchedKey);
            // Comparing with the default pair tells a missing key apart from a present one. A
            // present key is cached even when its value is null.
            if (!result.Equals(default(KeyValuePair<string, string>)))
            {
                Trace.TraceInformation("GlobalSettings-Update: " + searchedKey + " with: " + result.Value);
                CacheInsert(result.Key, result.Value);
            }
            else
            {
                // A missing key is cached as an empty string, so a value cached by an earlier sync
                // does not survive.
                CacheInsert(searchedKey, string.Empty);
            }
        }

        /// <summary>
        /// Reads the settings from the server and transfers the ones understood by the Settings object.
        /// </summary>
        private void UpdateJalneTroSettings(List<KeyValuePair<string, string>> settingsFromServer)
        {
            // The timer is reconfigured only when ClientSyncInterval parses. The max delay is
            // passed as null if its own key is missing or does not parse.
            double? timerInterval = null;
            var clientSyncInterval = settingsFromServer.SingleOrDefault(x => x.Key == "ClientSyncInterval");
            if (!clientSyncInterval.Equals(default(KeyValuePair<string, string>)) && clientSyncInterval.Value != null)
            {
                // The value is parsed with the thread's current culture. An unparsable value
                // leaves both the stored setting and the timer unchanged.
                if (double.TryParse(clientSyncInterval.Value, out double interval))
                {
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.SynchronizationInterval = interval;
                    timerInterval = interval;
                }
            }

            double? timerMaxDelay = null;
            var clientSyncMaxDelayAfterStart = settingsFromServer.SingleOrDefault(x => x.Key == "ClientSyncMaxDelayAfterStart");
            if (!clientSyncMaxDelayAfterStart.Equals(default(KeyValuePair<string, string>)) && clientSyncMaxDelayAfterStart.Value != null)
            {
                if (double.TryParse(clientSyncMaxDelayAfterStart.Value, out double maxDelay))
                {
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.SynchronizationMaxDelayAfterStart = maxDelay;
                    timerMaxDelay = maxDelay;
                }
            }

            if (timerInterval != null)
            {
                // Example: ClientSyncInterval "30" with no ClientSyncMaxDelayAfterStart calls
                // SetIntervalAndMaxDelay(30, null, LastSucceededSyncTime). The stored max delay
                // setting keeps its old value.
                _synchronizationTimer.SetIntervalAndMaxDelay(timerInterval.Value, timerMaxDelay, LastSucceededSyncTime);
            }

            var defaultUiLanguage = settingsFromServer.SingleOrDefault(x => x.Key == "DefaultUILanguage");
            if (!defaultUiLanguage.Equals(default(KeyValuePair<string, string>)) && defaultUiLanguage.Value != null)
            {
                // Only positive ids are taken. For example, "0", "-1" or "abc" keep the current
                // default language.
                if (int.TryParse(defaultUiLanguage.Value, out int id) && id > 0)
                {
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultUiLanguageId = id;
                }
            }

            var serverSkinColor = settingsFromServer.SingleOrDefault(x => x.Key == "ServerSkinColor");
            // The skin changes only when the server value differs from the stored one. In that
            // case ActiveSkin is switched to "ServerSkin"; an equal value changes nothing.
            if (!serverSkinColor.Equals(default(KeyValuePair<string, string>)) && !string.IsNullOrWhiteSpace(serverSkinColor.Value))
            {
                // Update Skin color settings and activeSkin
                if (JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor != serverSkinColor.Value)
                {
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor = serverSkinColor.Value;
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.ActiveSkin = "ServerSkin";
                }
            }
            else if (!string.IsNullOrWhiteSpace(JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor))
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor = string.Empty;
                JalneTroSettingsProvider<JalneTroSettings>.Settings.ActiveSkin = string.Empty;
            }

            var customHelpLink = settingsFromServer.SingleOrDefault(x => x.Key == "CustomHelpLink");
            // A missing or blank help link is stored as an empty string, so a link from an earlier
            // sync is removed.
            if (!customHelpLink.Equals(default(KeyValuePair<string, string>)) && !string.IsNullOrWhiteSpace(customHelpLink.Value))
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpLink = customHelpLink.Value;
            }
            else
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpLink = string.Empty;
            }

            var customHelpTitle = settingsFromServer.SingleOrDefault(x => x.Key == "CustomHelpTitle");
            // Same rule as the help link: without a usable title from the server, the stored title
            // becomes empty.
            if (!customHelpTitle.Equals(default(KeyValuePair<string, string>)) && !string.IsNullOrWhiteSpace(customHelpTitle.Value))
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpTitle = customHelpTitle.Value;
            }
            else
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpTitle = string.Empty;
            }

            var readTemplateIdFromDocumentPropertyValue = settingsFromServer.SingleOrDefault(x => x.Key == "ReadTemplateIdFromDocumentProperty");
            if (!readTemplateIdFromDocumentPropertyValue.Equals(default(KeyValuePair<string, string>)) && readTemplateIdFromDocumentPropertyValue.Value != null)
            {
                // bool.TryParse accepts only "true" or "false", in any letter case. A value such
                // as "1" leaves the setting unchanged.
                if (bool.TryParse(readTemplateIdFromDocumentPropertyValue.Value, out var readTemplateIdFromDocumentProperty))
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.ReadTemplateIdFromDocumentProperty = readTemplateIdFromDocumentProperty;
            }

            var usePrintModuleValue = settingsFromServer.SingleOrDefault(x => x.Key == "UsePrintModule");
            if (!usePrintModuleValue.Equals(default(KeyValuePair<string, string>)) && usePrintModuleValue.Value != null)
            {
                // Because this value is written before the sync thread reads UsePrintModule, the
                // printer check uses this sync's value.
                if (bool.TryParse(usePrintModuleValue.Value, out var usePrintModule))
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule = usePrintModule;
            }

            var numberOfCampaignsInOutlookAddinValue = settingsFromServer.SingleOrDefault(x => x.Key == "NumberOfCampaignsInOutlookAddin");
            if (!numberOfCampaignsInOutlookAddinValue.Equals(default(KeyValuePair<string, string>)) && numberOfCampaignsInOutlookAddinValue.Value != null)
            {
                // The count is kept between 1 and 100. For example, 250 becomes 100, and 0 or -5
                // becomes 1; text that does not parse leaves the setting unchanged.
                if (int.TryParse(numberOfCampaignsInOutlookAddinValue.Value, out var max))
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.NumberOfCampaignsInOutlookAddin = Math.Max(1, Math.Min(100, max));
            }

            // Unlike the keys above, this one is written unconditionally. A missing key yields the
            // default pair, so the config becomes null.
            var hotkeConfig = settingsFromServer.SingleOrDefault(x => x.Key == "SnippetHotKeys").Value;

            // SaveSettings below runs once, after every value in this method has been assigned,
            // and persists all of them together.
            JalneTroSettingsProvider<JalneTroSettings>.Settings.SnippetHotKeyConfig = hotkeConfig;

            // Store synchronized client settings
            JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
        }

        /// <summary>
        /// The three optional arguments, Guid.Empty and 0 by default, are passed unchanged to
        /// CleanupOrDistributeTemplates together with "DistributeCommand".
        /// </summary>
        public void DistributeTemplates(Guid filteredMetaTemplateId = default, Guid targetedProfileId = default, int targetedDocLcid = 0)
        {
            CleanupOrDistributeTemplates("DistributeCommand", filteredMetaTemplateId, targetedProfileId, targetedDocLcid);
        }
    }
}
