/*
 * Bindable state for the splash screen: text fields, progress bar values and colour, and an image
 * path that depends on the mail feature. Each setter stores the value and raises PropertyChanged
 * through BaseModel so bound controls refresh. No setter compares with the old value, so assigning
 * the same value still notifies. IsFinished is a plain auto-property and raises no notification.
 */
using JalneTro.Controls;
using JalneTro.Shared.Helper;
using System.Windows.Media;

namespace JalneTro.Shell.ViewModels
{
	public class SplashScreenViewModel : BaseModel
	{
		private string message;
		private string copyright;
		private string version;

		public bool IsFinished { get; set; }

		public string ImageSource
		{
			get
			{
				// Pack URI into the JalneTro assembly's resources, evaluated on each read; no
				// change notification is raised for it.
				return FeaturesHelper.IsJalneTroMail() ? "/JalneTro;component/Images/splashscreen_mail.png" : "/JalneTro;component/Images/splashscreen.png";
			}
		}

		public string Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
				// The lambda form yields a compile-checked property name; IsIndeterminate passes a
				// string literal instead, which must match its property name.
				this.RaisePropertyChanged(() => Message);
			}
		}

		public string Copyright
		{
			get
			{
				return this.copyright;
			}
			set
			{
				this.copyright = value;
				this.RaisePropertyChanged(() => Copyright);
			}
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
				this.RaisePropertyChanged(() => Version);
			}
		}

		private string progressState;
		private int progressValue;
		private int progressMaximum;
		private Brush progressColor;
		private bool _isIndeterminate;

		public string ProgressState
		{
			get
			{
				return this.progressState;
			}
			set
			{
				this.progressState = value;
				this.RaisePropertyChanged(() => ProgressState);
			}
		}

		/// <summary>
		/// No clamping against ProgressMaximum happens here; the bound progress control receives
		/// the raw value.
		/// </summary>
		public int ProgressValue
		{
			get
			{
				return this.progressValue;
			}
			set
			{
				this.progressValue = value;
				this.RaisePropertyChanged(() => ProgressValue);
			}
		}

		public int ProgressMaximum
		{
			get
			{
				return this.progressMaximum;
			}
			set
			{
				this.progressMaximum = value;
				this.RaisePropertyChanged(() => ProgressMaximum);
			}
		}

		public Brush ProgressColor
		{
			get
			{
				return this.progressColor;
			}
			set
			{
				this.progressColor = value;
				this.RaisePropertyChanged(() => ProgressColor);
			}
		}

		public bool IsIndeterminate
		{
			get
			{
				return this._isIndeterminate;
			}
			set
			{
				this._isIndeterminate = value;
				this.RaisePropertyChanged("IsIndeterminate");
			}
		}
	}
}
