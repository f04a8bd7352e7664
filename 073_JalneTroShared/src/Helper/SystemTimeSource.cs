/*
 * Implements ITimeSource by reading the system clock on every access.
 */
using System;

namespace JalneTro.Shared.Helper
{
	public class SystemTimeSource : ITimeSource
	{
		public DateTime UtcNow => DateTime.UtcNow;

		public DateTime Now => DateTime.UtcNow;
	}
}
