/*
 * Declares the closed-notification delegate that carries a wrapper's Guid. Also declares the mail
 * wrapper contract, which adds access to its mail context and hotkey bindings to the ribbon
 * view-model roles and disposal.
 */
using System;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using JalneTro.AddIn.Outlook.Class;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    internal delegate void InspectorWrapperClosedEventHandler(Guid id);

    interface IMailWrapper : IRibbonViewModel, IRegisterRibbonViewModel, IDisposable
    {
        IMailItemContext Context { get; }
        
        HotkeyBindings HotkeyBindings { get; set; }
    }
}
