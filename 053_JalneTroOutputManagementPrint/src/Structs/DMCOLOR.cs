namespace JalneTro.OutputManagement.Print.Structs
{
	//
	// Enumerated Types
	//
	internal enum DMCOLOR : short
	{
		/// <summary>
		/// Values for a printer's colour mode.
		/// </summary>
		DMCOLOR_UNKNOWN = 0,
		DMCOLOR_MONOCHROME = 1, // no colors
		DMCOLOR_COLOR = 2, // color
	}
}
