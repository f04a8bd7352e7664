/*
 * Event data carrying three flags; HasNewData can be set only inside this assembly.
 */
using System;
namespace JalneTro.Core.Repository.Events
{
	public class SynchronizedFinishedEventArgs : EventArgs
	{
		public Boolean IsFirstTime
		{
			get;
			set;
		}

		public Boolean HasNewData { get; internal set; }
		public bool RestartAfterSync { get; set; }
	}
}
