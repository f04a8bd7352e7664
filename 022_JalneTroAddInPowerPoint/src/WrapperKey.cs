using System;

namespace JalneTro.AddIn.PowerPoint
{
	/// <summary>
	/// Key of a presentation shown in one window: the COM pointers of the presentation and of the window.
	/// </summary>
	internal struct WrapperKey
	{
		public WrapperKey(IntPtr documentPtr, IntPtr windowPtr)
		{
			DocumentPtr = documentPtr;
			WindowPtr = windowPtr;
		}

		public IntPtr DocumentPtr { get; }

		public IntPtr WindowPtr { get; }
	}
}
