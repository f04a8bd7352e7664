/*
 * Reads and changes the load state of the product's six Office add-ins, each identified by its
 * ProgID, and announces changes to other processes in the same Windows session. GetAddInState
 * combines four sources in a fixed order: the COM InprocServer32 registration found through the
 * ProgID's CLSID, Office's per-user Resiliency DisabledItems lists, the LoadBehavior value under
 * the Office AddIns key, and the Enabled flag in the per-add-in settings. TryActivateAddIn and
 * Deactivate write the settings flag, and activation also clears resiliency entries and sets
 * LoadBehavior. Both then call SignalAddinStateChanged, which pulses a named session-wide event
 * that threads started by ListenForAddInStateChanged wait on. All registry access goes through the
 * shared s_registryHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

using Microsoft.Win32;
using JalneTro.Core.Classes;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Extensions;

using NLog;

namespace JalneTro.Core.Helper
{
    public static class AddInHelper
    {
        #region AddIn CLSID
        /// <summary>
        /// GetClsid maps each ProgID to one of these, and GetCodeBase uses it to find
        /// CLSID\{clsid}\InprocServer32 under HKEY_CLASSES_ROOT.
        /// </summary>
        public const string LawCLSID = "{122BB057-495D-4007-AEC4-03068AE05A30}";
        public const string OutlookCLSID = "{1E78D573-A353-4596-96DF-C54F05063C1F}";
        public const string PowerPointCLSID = "{4ECC37B0-AE4E-4D11-B25F-52C0F8E9BD5A}";
        public const string BookletCLSID = "{E0D03CF3-9293-4A10-BF67-498E5E86E392}";
        public const string WordCLSID = "{A92ACFFA-43E1-41E6-9E71-AE1D92B27119}";
        public const string ExcelCLSID = "{6BD52DB9-8F54-43BE-B580-C86BE8595423}";
        #endregion

        #region ProgId
        /// <summary>
        /// These ProgIDs are the keys every public method takes: they name the subkey under
        /// Office\{host}\AddIns and select the settings type. The Law and Booklet ProgIDs belong to
        /// the Word host.
        /// </summary>
        public const string LawProgId = "JalneTro.Word.OfferOfEvidence.Addin";
        public const string OutlookProgId = "JalneTro.Outlook.Addin";
        public const string PowerPointProgId = "JalneTro.PowerPoint.Addin";
        public const string BookletProgId = "JalneTro.Word.Regulations.Addin";
        public const string WordProgId = "JalneTro.Word.Addin";
        public const string ExcelProgId = "JalneTro.Excel.Addin";
        #endregion

        /// <summary>
        /// The "Global\" prefix puts the event in the global kernel namespace. The session-id
        /// suffix gives each Windows session its own event, so all processes in one session share
        /// it. The name is computed once, at type initialisation.
        /// </summary>
        public static string AddInStateChangedWaitHandleIdentifier = $"Global\\f039abbc-cbdb-4ce9-89e8-6a6063ab248c-{Process.GetCurrentProcess().SessionId}";
        /// <summary>
        /// Static initialisers run in textual order, so this must stay below the identifier; moved
        /// above it, CreateWaitHandle would see a null name and not open the shared event. The
        /// field is null when creation failed, and every use checks for that.
        /// </summary>
        private static EventWaitHandle s_addInStateChangedWaitHandle = CreateWaitHandle();

        private static IRegistryHelper s_registryHelper = new RegistryHelper();

        /// <summary>
        /// Opens the named event if another process already created it, or creates it otherwise;
        /// createdNew is not read. The rule gives the World SID full control, so processes under
        /// other accounts in the session can open and signal it. On any exception it returns null,
        /// which turns signalling and listening into no-ops.
        /// </summary>
        private static EventWaitHandle CreateWaitHandle()
        {
            try
            {
                bool createdNew;
                var rights = new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), EventWaitHandleRights.FullControl, AccessControlType.Allow);

                var security = new EventWaitHandleSecurity();
                security.AddAccessRule(rights);

                // ManualReset: each Set, followed by a Reset, releases every listener in the
                // session that is waiting at that moment.
                return new EventWaitHandle(false, EventResetMode.ManualReset, AddInStateChangedWaitHandleIdentifier, out createdNew, security);
            }
            catch (Exception e)
            {
                Trace.TraceError("Failed to create WaitHandle: " + e);
                return null;
            }
        }

        /// <summary>
        /// A pulse reaches only threads currently blocked in WaitOne; a listener that is busy
        /// running its callback at that moment does not receive a queued signal.
        /// </summary>
        public static void SignalAddinStateChanged()
        {
            Trace.TraceInformation("Signal AddinState changed");
            s_addInStateChangedWaitHandle?.Set();
            s_addInStateChangedWaitHandle?.Reset();
        }

        /// <summary>
        /// Every call starts its own background thread that loops for the process lifetime, so
        /// calling twice yields two listeners and two callbacks per pulse. With a dispatcher, the
        /// callback is queued asynchronously onto that dispatcher's thread; without one, it runs on
        /// the listener thread. If the handle is null, the thread ends at once.
        /// </summary>
        public static void ListenForAddInStateChanged(Action callback, System.Windows.Threading.Dispatcher invokeInto)
        {
            new Thread(() =>
            {
                while (s_addInStateChangedWaitHandle != null)
                {
                    if (s_addInStateChangedWaitHandle.WaitOne())
                    {
                        Trace.TraceInformation("Received AddinState changed");
                        if (invokeInto == null)
                            callback.Invoke();
                        else
                            invokeInto.BeginInvoke(callback);
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Checks run in priority order and the first match wins. An empty codebase gives
        /// NotRegistered, a resiliency entry gives HardDeactivated, no AddIns key in either hive
        /// gives NotRegistered, LoadBehavior other than 3 gives SoftDeactivated, and a false
        /// settings flag gives SettingsDeactivated; otherwise the result is Activated. Example:
        /// HKCU LoadBehavior 2 with HKLM 3 gives SoftDeactivated.
        /// </summary>
        public static AddInState GetAddInState(string progid)
        {
            AddInState state = AddInState.Unknown;
            try
            {
                // get information 
                var clsid = GetClsid(progid);
                var type = GetAddInType(progid);
                var codebase = GetCodeBase(clsid);
                if (string.IsNullOrEmpty(codebase)) return AddInState.NotRegistered;
                if (IsDeactivated(progid, codebase))
                    return AddInState.HardDeactivated;

                using (var hklm = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.LocalMachine, $@"Software\Microsoft\Office\{type}\AddIns\{progid}", false))
                using (var hkcu = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, $@"Software\Microsoft\Office\{type}\AddIns\{progid}", false))
                {
                    if (hklm != null || hkcu != null) // The add-in is registered
                    {
                        // If the chosen key lacks a DWORD LoadBehavior, the (int) cast throws and
                        // the catch-all returns Unknown. The other hive is not used as a fallback.
                        int loadbehavior = 0;
                        if (hkcu != null) // Read Users Keys first, because they are overwriting the machine keys
                            loadbehavior = (int)hkcu.GetValue("LoadBehavior");
                        else
                            loadbehavior = (int)hklm.GetValue("LoadBehavior");

                        // Office uses 3 to mean "load at startup", so only that value proceeds to
                        // the settings check.
                        if (loadbehavior == 3)
                        {
                            if (GetSettingsEnableFlag(progid))
                                state = AddInState.Activated;
                            else
                                state = AddInState.SettingsDeactivated;
                        }
                        else
                            state = AddInState.SoftDeactivated;
                    }
                    else
                        state = AddInState.NotRegistered;
                }
            }
            catch (System.Security.SecurityException)
            {
                state = AddInState.SecurityException;
            }
            catch
            {
                state = AddInState.Unknown;
            }

            return state;
        }

        /// <summary>
        /// Selects the settings type for the ProgID. A ProgID not listed yields false, which
        /// GetAddInState reports as SettingsDeactivated.
        /// </summary>
        static Boolean GetSettingsEnableFlag(string progid)
        {
            switch (progid)
            {
                case LawProgId:
                    JalneTroSettingsProvider<LawAddInState>.Refresh();
                    return JalneTroSettingsProvider<LawAddInState>.Settings.Enabled;
                case WordProgId:
                    JalneTroSettingsProvider<WordAddInState>.Refresh();
                    return JalneTroSettingsProvider<WordAddInState>.Settings.Enabled;
                case OutlookProgId:
                    JalneTroSettingsProvider<OutlookAddInState>.Refresh();
                    return JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled;
                case PowerPointProgId:
                    JalneTroSettingsProvider<PowerPointAddInState>.Refresh();
                    return JalneTroSettingsProvider<PowerPointAddInState>.Settings.Enabled;
                case BookletProgId:
                    JalneTroSettingsProvider<BookletAddInState>.Refresh();
                    return JalneTroSettingsProvider<BookletAddInState>.Settings.Enabled;
                case ExcelProgId:
                    JalneTroSettingsProvider<ExcelAddInState>.Refresh();
                    return JalneTroSettingsProvider<ExcelAddInState>.Settings.Enabled;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// The settings flag is saved first, so the wish to be enabled persists even if the
        /// registry steps fail. Resiliency entries are deleted next, then LoadBehavior 3 is written
        /// to HKCU and afterwards HKLM. A SecurityException from HKLM therefore arrives after HKCU
        /// is already written. Every other exception is swallowed. The method always signals and
        /// returns a freshly read state.
        /// </summary>
        public static AddInState TryActivateAddIn(string progid)
        {
            AddInType type = GetAddInType(progid);
            try
            {
                var clsid = GetClsid(progid);

                //set the wanted enabled state
                SetSettingsEnableFlag(progid, true);

                //remove all resiliency disabled items, so this AddIn can't be switched off by the resiliency mechanism
                var resiliencyKeys = GetResiliencyKeys(type, GetCodeBase(clsid), true);
                // Each DisabledItems value naming this add-in's codebase is deleted, so Office
                // stops treating the add-in as hard-disabled.
                resiliencyKeys.ForEach(t =>
                {
                    t.Item1.DeleteValue(t.Item2);
                });
                // All matched tuples from one Office version share a single key object, so keys
                // are deduplicated before disposal, and disposal runs only after every delete is
                // done.
                resiliencyKeys.Select(t => t.Item1).Distinct().ToList().ForEach(k => k.Dispose());

                //enable the current user AddIn
                using (var hkcu = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, $@"Software\Microsoft\Office\{type}\AddIns\{progid}", true))
                {
                    hkcu.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                }

                //enable for all users, if possible
                using (var hklm = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.LocalMachine, $@"Software\Microsoft\Office\{type}\AddIns\{progid}", true))
                {
                    hklm.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                } 
            }
            // If an security exception was thrown, we try to enable the AddIn with elevated rights
            catch (System.Security.SecurityException)
            {
                // Elevation is attempted only when the state is still not Activated and the user
                // is not an administrator. The relaunched entry assembly, started with the "runas"
                // verb, shows a UAC prompt. It is not awaited, so the state returned below may
                // predate its work.
                if (GetAddInState(progid) != AddInState.Activated)
                {
                    var currentuser = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                    // request elevated rights, if neccessery
                    if (!currentuser.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        var pwsh = new Process();
                        pwsh.StartInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().CodeBase, "/ActivateAddIn\"" + progid + "\"");
                        pwsh.StartInfo.Verb = "runas";
                        pwsh.Start();
                    }
                }
            }
            catch
            {

            }

            SignalAddinStateChanged();

            return GetAddInState(progid);
        }

        /// <summary>
        /// Mirror of GetSettingsEnableFlag: it stores and saves the flag for the matching settings
        /// type, and does nothing for an unknown ProgID.
        /// </summary>
        private static void SetSettingsEnableFlag(string progid, Boolean value)
        {
            switch (progid)
            {
                case LawProgId:
                    JalneTroSettingsProvider<LawAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<LawAddInState>.SaveSettings();
                    break;
                case WordProgId:
                    JalneTroSettingsProvider<WordAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<WordAddInState>.SaveSettings();
                    break;
                case OutlookProgId:
                    JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<OutlookAddInState>.SaveSettings();
                    break;
                case PowerPointProgId:
                    JalneTroSettingsProvider<PowerPointAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<PowerPointAddInState>.SaveSettings();
                    break;
                case BookletProgId:
                    JalneTroSettingsProvider<BookletAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<BookletAddInState>.SaveSettings();
                    break;
                case ExcelProgId:
                    JalneTroSettingsProvider<ExcelAddInState>.Settings.Enabled = value;
                    JalneTroSettingsProvider<ExcelAddInState>.SaveSettings();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the settings flag changes; LoadBehavior and resiliency entries are untouched. A
        /// registered, loading add-in therefore reads back as SettingsDeactivated.
        /// </summary>
        public static void Deactivate(string progid)
        {
            //set the wanted enabled state
            SetSettingsEnableFlag(progid, false);            

            SignalAddinStateChanged();
        }

        /// <summary>
        /// Returns null for any ProgID outside the six; IsJalneTroProgId depends on that.
        /// </summary>
        private static string GetClsid(string progid)
        {
            switch (progid)
            {
                case LawProgId: return LawCLSID;
                case WordProgId: return WordCLSID;
                case OutlookProgId: return OutlookCLSID;
                case PowerPointProgId: return PowerPointCLSID;
                case BookletProgId: return BookletCLSID;
                case ExcelProgId: return ExcelCLSID;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// An unknown ProgID falls back to Word, so registry paths always get a host name.
        /// </summary>
        private static AddInType GetAddInType(string progid)
        {
            switch (progid)
            {
                case WordProgId:
                case LawProgId:
                case BookletProgId:
                    return AddInType.Word;
                case OutlookProgId:
                    return AddInType.Outlook;
                case PowerPointProgId:
                    return AddInType.PowerPoint;
                case ExcelProgId:
                    return AddInType.Excel;
                default:
                    break;
            }
            return AddInType.Word;
        }

        /// <summary>
        /// Opens the resiliency keys read-only and disposes each matched key as Count enumerates
        /// it. Returns true if at least one entry matched in any scanned version.
        /// </summary>
        public static bool IsDeactivated(string progID, string codeBase)
        {
            return GetResiliencyKeys(GetAddInType(progID), codeBase, false)
                .Select(r => 
                    { 
                        r.Item1.Dispose(); 
                        return r; 
                    })
                .Count() > 0;
        }

        /// <summary>
        /// Scans Office versions 15.0, 14.0 and 12.0 in that order into one list. writable must be
        /// true when the caller will call DeleteValue on the returned keys.
        /// </summary>
        private static List<Tuple<IRegistryKey, string>> GetResiliencyKeys(AddInType type, string codeBase, bool writable)
        {
            var regKeys = new List<Tuple<IRegistryKey, string>>();

            GetVersionsResiliencyKeys(type, "15.0", codeBase, writable, regKeys);
            GetVersionsResiliencyKeys(type, "14.0", codeBase, writable, regKeys);
            GetVersionsResiliencyKeys(type, "12.0", codeBase, writable, regKeys);

            return regKeys;
        }

        /// <summary>
        /// Each binary value is decoded as UTF-16 and matched against codeBase as a
        /// case-insensitive substring. A missing DisabledItems key contributes nothing.
        /// </summary>
        private static void GetVersionsResiliencyKeys(AddInType type, string version, string codeBase, bool writable, List<Tuple<IRegistryKey, string>> regKeys)
        {
            var regKey = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, $@"Software\Microsoft\Office\{version}\{type}\Resiliency\DisabledItems", writable);
            var valueNames = regKey?.GetValueNames() ?? Enumerable.Empty<string>();
            foreach (var valueName in valueNames)
            {
                if (regKey.GetValueKind(valueName) == RegistryValueKind.Binary &&
                    Encoding.Unicode.GetString((byte[])regKey.GetValue(valueName)).ToLower().Contains(codeBase.ToLower()))
                {
                    regKeys.Add(new Tuple<IRegistryKey, string>(regKey, valueName));
                }
            }
        }

        /// <summary>
        /// Returns the default value of InprocServer32, which is the DLL COM loads, or an empty
        /// string when that key does not exist.
        /// </summary>
        public static string GetCodeBase(string clsid)
        {
            using (var hkInProcServer = s_registryHelper.OpenKey64BitOr32Bit(RegistryHive.ClassesRoot, $@"CLSID\{clsid}\InprocServer32", writable: false))
            {
                if (hkInProcServer != null)
                    return (string)hkInProcServer.GetValue(null);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true for exactly the six ProgIDs that GetClsid maps.
        /// </summary>
        public static bool IsJalneTroProgId(string progID)
        {
            var clsid = GetClsid(progID);
            return clsid != null;
        }
    }
}
