using System;

namespace JalneTro.OutputManagement.Print.Structs
{
	/// <summary>
	/// The DEVMODE members a driver supports (dmFields).
	/// </summary>
	[Flags]
	internal enum DM : int
	{
		Duplex = 0x00001000,
	}
}
