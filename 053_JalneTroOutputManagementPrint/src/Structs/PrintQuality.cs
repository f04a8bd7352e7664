/*
 * Negative DEVMODE resolution presets, from draft (-1) down to high (-4).
 */
namespace JalneTro.OutputManagement.Print.Structs
{
	//
	// Enumerated Types
	//
	public enum PrintQuality : int
	{
		DMRES_DRAFT = -1,
		DMRES_LOW = -2,
		DMRES_MEDIUM = -3,
		DMRES_HIGH = -4,
	}
}
