/*
 * A sequential pair of 32-bit coordinates laid out for native interop.
 */
using System.Runtime.InteropServices;

namespace JalneTro.OutputManagement.Print.Structs
{
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		internal struct POINTL 
	{
		public int x;
		public int y;
	}
}
