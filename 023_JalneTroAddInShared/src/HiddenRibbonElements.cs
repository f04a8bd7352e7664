using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core;
using JalneTro.Core.Classes;
using Microsoft.Win32;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// The ribbon controls an administrator hid: the ids listed (separated by ';' or ',') in the
    /// registry value of the given name, below the policy key, else the user's, else the machine's
    /// JalneTro key.
    /// </summary>
    public class HiddenRibbonElements
    {
        private readonly HashSet<string> hiddenIds;

        public HiddenRibbonElements(string registryValueName, IRegistryHelper registryHelper)
        {
            registryHelper = registryHelper ?? new RegistryHelper();
            string value = null;
            foreach (var location in new[]
            {
                Tuple.Create(RegistryHive.CurrentUser, KnownRegistryKeys.PathToJalneTroGpoPoliciesKey),
                Tuple.Create(RegistryHive.CurrentUser, KnownRegistryKeys.PathToJalneTroKey),
                Tuple.Create(RegistryHive.LocalMachine, KnownRegistryKeys.PathToJalneTroKey)
            })
            {
                try
                {
                    using (var key = registryHelper.OpenKey64BitOr32Bit(location.Item1, location.Item2))
                    {
                        value = key?.GetValue(registryValueName) as string;
                    }
                }
                catch { }

                if (value != null)
                {
                    break;
                }
            }

            hiddenIds = new HashSet<string>((value ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()),
                StringComparer.OrdinalIgnoreCase);
        }

        public bool IsVisible(string controlId)
        {
            return !hiddenIds.Contains(controlId);
        }
    }
}
