using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace JalneTro.DocumentParameter.Tests
{
    /// <summary>
    /// Mono has no WPF. The module, its dialogs, the controls and the designer name WPF types in their
    /// fields and signatures, so empty types of those names let their classes load; nothing of WPF runs.
    /// </summary>
    internal static class WpfPlaceholders
    {
        private static readonly Dictionary<string, string> Classes = new Dictionary<string, string>
        {
            ["PresentationCore"] = "System.Windows.UIElement",
            ["PresentationFramework"] = "System.Windows.Window System.Windows.ResourceDictionary System.Windows.Controls.TabItem System.Windows.Controls.UserControl " +
                "System.Windows.Controls.Button System.Windows.Controls.Grid System.Windows.Controls.StackPanel System.Windows.Controls.DockPanel " +
                "System.Windows.Controls.ListBox System.Windows.Controls.ScrollViewer System.Windows.Controls.TextBox",
        };

        private static readonly Dictionary<string, string> Interfaces = new Dictionary<string, string>
        {
            ["PresentationCore"] = "System.Windows.IInputElement",
        };

        private static readonly Dictionary<string, string> Structs = new Dictionary<string, string>
        {
            ["PresentationFramework"] = "System.Windows.Thickness",
        };

        private static readonly Dictionary<string, string> Enums = new Dictionary<string, string>
        {
            ["PresentationFramework"] = "System.Windows.WindowState",
        };

        private static readonly Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Both assemblies are made before any is asked for, so that resolving needs no lock.
        /// </summary>
        static WpfPlaceholders()
        {
            foreach (var assemblyName in new[] { "PresentationCore", "PresentationFramework" })
            {
                var name = new AssemblyName(assemblyName + ", Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                var module = builder.DefineDynamicModule(assemblyName);
                foreach (var type in Names(Classes, assemblyName))
                    module.DefineType(type, TypeAttributes.Public).CreateType();
                foreach (var type in Names(Interfaces, assemblyName))
                    module.DefineType(type, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
                foreach (var type in Names(Structs, assemblyName))
                    module.DefineType(type, TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)).CreateType();
                foreach (var type in Names(Enums, assemblyName))
                    module.DefineEnum(type, TypeAttributes.Public, typeof(int)).CreateType();
                Assemblies[assemblyName] = builder;
            }

            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => Assemblies.TryGetValue(new AssemblyName(e.Name).Name, out var assembly) ? assembly : null;
        }

        /// <summary>Call before the first WPF-naming class is loaded.</summary>
        public static void Register()
        {
        }

        private static IEnumerable<string> Names(Dictionary<string, string> types, string assembly)
            => types.TryGetValue(assembly, out var names) ? names.Split(' ') : Enumerable.Empty<string>();
    }
}
