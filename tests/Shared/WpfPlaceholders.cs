using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace JalneTro
{
    /// <summary>
    /// Mono has no WPF. The code under test names WPF types in its fields, signatures and base types, so empty
    /// types of those names let its classes load; nothing of WPF runs.
    /// </summary>
    internal static class WpfPlaceholders
    {
        private static readonly Dictionary<string, string> Classes = new Dictionary<string, string>
        {
            ["PresentationCore"] = "System.Windows.UIElement System.Windows.Media.ImageSource System.Windows.Media.Imaging.BitmapSource System.Windows.Media.Imaging.BitmapImage",
            ["PresentationFramework"] = "System.Windows.Window System.Windows.ResourceDictionary System.Windows.Controls.TabItem System.Windows.Controls.UserControl " +
                "System.Windows.Controls.Button System.Windows.Controls.Grid System.Windows.Controls.StackPanel System.Windows.Controls.DockPanel " +
                "System.Windows.Controls.ListBox System.Windows.Controls.ScrollViewer System.Windows.Controls.TextBox System.Windows.Controls.Control",
        };

        private static readonly Dictionary<string, string> Interfaces = new Dictionary<string, string>
        {
            ["PresentationCore"] = "System.Windows.IInputElement System.Windows.IDataObject",
            ["PresentationFramework"] = "System.Windows.Data.IValueConverter",
        };

        private static readonly Dictionary<string, string> Structs = new Dictionary<string, string>
        {
            ["PresentationFramework"] = "System.Windows.Thickness",
        };

        private static readonly Dictionary<string, string> Enums = new Dictionary<string, string>
        {
            ["PresentationFramework"] = "System.Windows.WindowState",
            ["PresentationCore"] = "System.Windows.DragDropEffects",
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
                // Static members the code under test calls on its way, doing nothing: WindowsEnvironment sets the
                // rendering mode; the add-ins report refusals through MessageBox.Show (answering None).
                if (assemblyName == "PresentationCore")
                    DefineStatic(module, "System.Windows.Media.RenderOptions", "set_ProcessRenderMode", null, DefineEnum(module, "System.Windows.Interop.RenderMode"));
                else
                    DefineStatic(module, "System.Windows.MessageBox", "Show", DefineEnum(module, "System.Windows.MessageBoxResult"), typeof(string), typeof(string),
                        DefineEnum(module, "System.Windows.MessageBoxButton"), DefineEnum(module, "System.Windows.MessageBoxImage"));
                Assemblies[assemblyName] = builder;
            }

            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => Assemblies.TryGetValue(new AssemblyName(e.Name).Name, out var assembly) ? assembly : null;
        }

        /// <summary>Call before the first WPF-naming class is loaded.</summary>
        public static void Register()
        {
        }

        private static Type DefineEnum(ModuleBuilder module, string name) => module.DefineEnum(name, TypeAttributes.Public, typeof(int)).CreateType();

        private static void DefineStatic(ModuleBuilder module, string type, string method, Type returnType, params Type[] parameters)
        {
            var builder = module.DefineType(type, TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var il = builder.DefineMethod(method, MethodAttributes.Public | MethodAttributes.Static, returnType, parameters).GetILGenerator();
            if (returnType != null)
                il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            builder.CreateType();
        }

        private static IEnumerable<string> Names(Dictionary<string, string> types, string assembly)
            => types.TryGetValue(assembly, out var names) ? names.Split(' ') : Enumerable.Empty<string>();
    }
}
