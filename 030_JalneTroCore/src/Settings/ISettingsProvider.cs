/*
 * Declares typed access to settings. Settings types need a parameterless constructor for
 * GetSettings and ResetToDefaults, and metadata can be read either by type argument or by Type
 * object.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.Core.Settings
{
    using static SettingsProvider;

    public interface ISettingsProvider
    {
        T GetSettings<T>(bool freshCopy = false) where T : new();

        void SaveSettings<T>(T settings);

        IEnumerable<SettingDescriptor> ReadSettingMetadata<T>();

        IEnumerable<SettingDescriptor> ReadSettingMetadata(Type settingsType);

        T ResetToDefaults<T>() where T : new();
    }
}
