using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

namespace JalneTro
{
    /// <summary>
    /// Mono has no WPF. The contact converter the modules fill their sections with is a WPF value converter; an
    /// empty PresentationFramework with <c>IValueConverter</c> lets it load. Nothing of WPF runs.
    /// </summary>
    internal static class WpfPlaceholder
    {
        private static AssemblyBuilder assembly;

        public static void Install() => AppDomain.CurrentDomain.AssemblyResolve += Resolve;

        private static Assembly Resolve(object sender, ResolveEventArgs e)
        {
            var name = new AssemblyName(e.Name);
            if (name.Name != "PresentationFramework")
                return null;
            lock (typeof(WpfPlaceholder))
            {
                if (assembly == null)
                {
                    var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                    var converter = builder.DefineDynamicModule(name.Name).DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                    foreach (var method in new[] { "Convert", "ConvertBack" })
                        converter.DefineMethod(method, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                            typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                    converter.CreateType();
                    assembly = builder;
                }

                return assembly;
            }
        }
    }
}
