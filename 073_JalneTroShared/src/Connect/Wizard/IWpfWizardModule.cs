/*
 * Names the wizard target platforms and the contract for showing one wizard page over a WPF owner
 * window, which returns a string.
 */
using System;

namespace JalneTro.Shared.Connect.Wizard
{
    public enum ConnectWizardTargetPlatform
    {
        Wpf,
        Web
    }

    public interface IWpfWizardModule
    {
        string ShowWizardPage(ConnectWizard wizard, ConnectWizardPage page, IntPtr ownerWindow);
    }
}
