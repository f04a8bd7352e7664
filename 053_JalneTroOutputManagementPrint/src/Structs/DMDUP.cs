/*
 * Duplex modes as short values, matching the Windows DEVMODE duplex codes.
 */
namespace JalneTro.OutputManagement.Print.Structs
{
	//
	// Enumerated Types
	//
	internal enum DMDUP : short
	{
		DMDUP_UNKNOWN = 0,
		DMDUP_SIMPLEX = 1,
		DMDUP_VERTICAL = 2,
		DMDUP_HORIZONTAL = 3,
	}
}
