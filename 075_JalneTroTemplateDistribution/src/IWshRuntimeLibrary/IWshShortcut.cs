/*
 * Declares the Windows Script Host shortcut COM interface, limited to its target path, full name
 * and Save.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// TypeIdentifier with ComImport makes this an embedded, type-equivalent interop declaration,
    /// so no separate interop assembly is needed at runtime.
    /// </summary>
    [ComImport]
    [DefaultMember( "FullName" )]
    [Guid( "F935DC23-1CF0-11D0-ADB9-00C04FD58A0B" )]
    [TypeIdentifier]
    public interface IWshShortcut
    {
        /// <summary>
        /// Each DispId must match the COM dispatch identifier, or the calls bind to the wrong
        /// member.
        /// </summary>
        [DispId( 1005 )]
        string TargetPath { [MethodImpl( MethodImplOptions.InternalCall ), DispId( 1005 )] [return: MarshalAs( UnmanagedType.BStr )] get; [MethodImpl( MethodImplOptions.InternalCall ), DispId( 1005 )] [param: In, MarshalAs( UnmanagedType.BStr )] set; }

        [DispId( 0 )]
        string FullName { [MethodImpl( MethodImplOptions.InternalCall ), DispId( 0 )] [return: MarshalAs( UnmanagedType.BStr )] get; }

        /// <summary>
        /// Writes the shortcut's current settings to disk.
        /// </summary>
        [DispId( 2001 ), MethodImpl( MethodImplOptions.InternalCall )]
        void Save();
    }
}
