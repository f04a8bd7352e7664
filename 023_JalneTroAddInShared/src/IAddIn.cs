using System;
using System.Runtime.InteropServices;
using NetOffice;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// Describe how the host connected the add-in.
    /// </summary>
    [Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4")]
    [ComVisible(true)]
    public enum ext_ConnectMode
    {
        ext_cm_AfterStartup = 0,
        ext_cm_Startup,
        ext_cm_External,
        ext_cm_CommandLine,
        ext_cm_Solution,
        ext_cm_UISetup
    }

    /// <summary>
    /// Describe the state of a host disconnect.
    /// </summary>
    [Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4")]
    [ComVisible(true)]
    public enum ext_DisconnectMode
    {
        /// <summary>
        /// The host has been closed.
        /// </summary>
        ext_dm_HostShutdown = 0,
        /// <summary>
        /// Disconnected by a call to IDTExtensibility2_OnDisconnection().
        /// </summary>
        ext_dm_UserClosed,
        /// <summary>
        /// Manually disconnection without a call to IDTExtensibility2_OnDisconnection().
        /// </summary>
        ext_dm_UISetupComplete,
        /// <summary>
        /// This value indicates that the add-in is being disconnected because the scope of the solution or template ends or is destroyed.
        /// </summary>
        ext_dm_SolutionClosed
    }

    /// <summary>
    /// Indicates the display mode.
    /// </summary>
    [Guid("C63BD250-BCAA-11CE-B64D-00AA004CD6D8")]
    public enum fmMode
    {
        /// <summary>
        /// Inherit DisplayMode from parent.
        /// </summary>
        fmModeInherit = -2,
        /// <summary>
        /// Design On.
        /// </summary>
        fmModeOn = -1,
        /// <summary>
        /// Design Off.
        /// </summary>
        fmModeOff = 0
    }
}
