/*
 * Backs the main shell window. It hides on close unless left Ctrl is held, saves window placement
 * one second after the last move or resize, and restores it with an off-screen check. Thread-safe
 * public methods let other code open or close the Backstage, set account and connectivity texts,
 * and show an offline hint, marshalling to the UI thread when needed. A static Instance, set in
 * the constructor, gives static helpers such as ApplySkin, ShellDispatcher and HWnd access to the
 * window. MEF fills the imported fields after construction, so the Loaded handler wires them to
 * the Ribbon, editor events and client-version updates.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Backstage.ViewModels;
using JalneTro.Core;
using JalneTro.Core.Network;
using JalneTro.Core.Settings;
using JalneTro.Shared;
using JalneTro.Shared.Events;
using JalneTro.Shell.ViewModels;
using JalneTro.UI.Components;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.TemplateEditor;
using JalneTro.Controls.Helper;
using JalneTro.Shared.Help;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JalneTro.Shared.Helper;
using System.Diagnostics.CodeAnalysis;
using Timer = System.Timers.Timer;
using System.Timers;
using Fluent;
using MahApps.Metro.IconPacks;
using JalneTro.Shell;
using Task = System.Threading.Tasks.Task;
using JalneTro.Backstage.Views;

namespace JalneTro
{
	[Export]
	[SuppressMessage("ReSharper", "InvertIf")]
	public partial class MainView : IComponentConnector
	{
		/// <summary>
		/// Filled by MEF after the importing constructor returns, so it is first used in
		/// MainViewLoaded, not in the constructor.
		/// </summary>
		[Import]
		private NavigationManager navigationManager;

		[Import]
		private IEventAggregator eventAggregator;

		/// <summary>
		/// Both offline states get the warning background and a visible icon; every other state
		/// gets a white background and a collapsed icon.
		/// </summary>
		private void UpdateAuthHint(ConnectionState state)
		{
			if (state == ConnectionState.NoInternetConnection || state == ConnectionState.NoInternetConnectionCached)
			{
				// Offline state -> shows warning background
				AuthHintButton.Background = Resources["WarningBarBackgroundBrush"] as Brush;
				AuthHintIcon.Visibility = Visibility.Visible;
			}
			else
			{
				AuthHintButton.Background = Brushes.White;
				AuthHintIcon.Visibility = Visibility.Collapsed;
			}
		}
		private static RoutedCommand searchCommand;
		/// <summary>
		/// Becomes true once RestoreMainWindowsPosition has run, and is passed to every
		/// UserPreferences.Save call.
		/// </summary>
		private bool WindowRestored;
		public static MainView Instance;
		/// <summary>
		/// Holds the latest placement snapshot taken by the SizeChanged or LocationChanged handler,
		/// so the debounce timer saves the last position rather than an earlier one.
		/// </summary>
		private UserPreferences modifiedTimerRelatedUserPreferences;

		public static RoutedCommand SearchCommand
		{
			get
			{
				// Created lazily on first access and then reused, with Ctrl+F as its input
				// gesture.
				if (searchCommand == null)
				{
					searchCommand = new RoutedCommand();
					searchCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
				}
				return searchCommand;
			}
		}

		/// <summary>
		/// Back-Button of the Backstage is deactivated because back-navigation is not possible due to no connection and no cache record availability.
		/// </summary>
		public bool IsBackstageBackButtonDisabled { get; set; }

		public static Dispatcher ShellDispatcher
		{
			get
			{
				// Instance is assigned in the constructor, so this and HWnd only work once a
				// MainView exists.
				return Instance.Dispatcher;
			}
		}

		public static IntPtr HWnd
		{
			get
			{
				return new WindowInteropHelper(Instance).Handle;
			}
		}

		public bool IgnoreWindowPlacementChanges { get; set; }

		private UserPreferences GetCurrentWindowProperties()
		{
			return new UserPreferences
			{
				WindowHeight = Height,
				WindowWidth = Width,
				WindowTop = Top,
				WindowLeft = Left,
				WindowState = WindowState
			};
		}

		[ImportingConstructor]
		public MainView(TabItemOptionsViewModel tabItemOptionsViewModel, TabItemAccountViewModel tabItemAccountViewModel, TabItemHelpViewModel tabItemHelpViewModel)
		{
			// Assigned before InitializeComponent so that static members reading Instance already
			// see this window while the XAML loads.
			Instance = this;
			InitializeComponent();

			var accentColorBrush = Core.Settings.SkinColorDefintions.GetColorForActiveSkin();
			Resources["AccentColor"] = accentColorBrush;
			Resources["AccentColorBrush"] = new SolidColorBrush(accentColorBrush);

			Loaded += MainViewLoaded;
			Closing += OnClosing;
			// Debounces placement saves: every size or location change restarts the one-second
			// countdown. For example, moves at 0, 300 and 700 ms cause a single save at about 1700
			// ms.
			var saveMainWindowPositionTimer = new Timer(1000) { Enabled = false };
			saveMainWindowPositionTimer.Elapsed += (sender, args) =>
			{
				// System.Timers.Timer raises Elapsed on a pool thread; stopping here makes each
				// countdown save only once.
				saveMainWindowPositionTimer.Stop();

				/* There is an edge case where exit directly after opening application does not persist window location */
				if (modifiedTimerRelatedUserPreferences != null)
				{
					modifiedTimerRelatedUserPreferences.Save(WindowRestored);
				}
			};

			SizeChanged += (sender, args) =>
				{
					if (IgnoreWindowPlacementChanges)
					{
						return;
					}

					modifiedTimerRelatedUserPreferences = GetCurrentWindowProperties();
					saveMainWindowPositionTimer.Stop();
					saveMainWindowPositionTimer.Start();
				};

			LocationChanged += (sender, args) =>
				{
					if (IgnoreWindowPlacementChanges)
					{
						return;
					}

					modifiedTimerRelatedUserPreferences = GetCurrentWindowProperties();
					saveMainWindowPositionTimer.Stop();
					saveMainWindowPositionTimer.Start();
				};

			var bitmapDecoder = new IconBitmapDecoder(new Uri("pack://application:,,,/JalneTro.ico"), BitmapCreateOptions.None, BitmapCacheOption.Default);
			// Picks the 16-pixel frame from the icon file; if no frame has that width, Icon is set
			// to null.
			Icon = bitmapDecoder.Frames.FirstOrDefault(t => t.PixelWidth == 16);
			RibbonBackstage.Header = $"      {Core.Resources.BackStageTitle}      ";
			RibbonBackstage.IsOpenChanged += RibbonBackstage_IsOpenChanged;

			PreviewKeyDown += (sender, args) =>
				{
					// Swallows Escape while the Backstage is open and back navigation is disabled,
					// so the key cannot close the Backstage.
					if (args.Key == Key.Escape && RibbonBackstage.IsOpen && IsBackstageBackButtonDisabled)
					{
						args.Handled = true;
					}
				};

			TabItemHelp.DataContext = tabItemHelpViewModel;
			TabItemOptions.DataContext = tabItemOptionsViewModel;
			TabItemAccount.DataContext = tabItemAccountViewModel;
			// Gives the account tab a reference to this window.
			TabItemAccount.MainView = this;

			ConnectivityManager.ConnectivityChanged += (sender, args) =>
			{
				// The connectivity event may arrive on a background thread, so the UI update is
				// sent to the dispatcher when not on the UI thread.
				if (CheckAccess())
				{
					UpdateAuthHint(args.NewState);
				}
				else
				{
					Dispatcher.Invoke(() => { UpdateAuthHint(args.NewState); }, DispatcherPriority.Normal);
				}
			};
		}

		public void OpenBackstage(bool backstageOnly = false)
		{
			if (CheckAccess())
			{
				// The flag is set before opening so the Escape handler already sees it once the
				// Backstage is open.
				IsBackstageBackButtonDisabled = backstageOnly;
				RibbonBackstage.IsOpen = true;
			}
			else
			{
				Dispatcher.Invoke(() =>
					{
						IsBackstageBackButtonDisabled = backstageOnly;
						RibbonBackstage.IsOpen = true;
					}, DispatcherPriority.Normal);
			}
		}

		public void CloseBackstage()
		{
			if (CheckAccess())
			{
				RibbonBackstage.IsOpen = false;
			}
			else
			{
				Dispatcher.Invoke(() => { RibbonBackstage.IsOpen = false; }, DispatcherPriority.Normal);
			}
		}

		public void SetLoginName(string name)
		{
			var action = new Action(() => { TextBlockLoginName.Text = name; });

			if (CheckAccess())
			{
				action();
			}
			else
			{
				Dispatcher.Invoke(action, DispatcherPriority.Normal);
			}
		}

		public void SetConnectivityMessage(string message, string signalRMessage, bool hideBackButton = false, bool? hideSignalRMessage = null)
		{
			// When true, sets the flag and then hides the back button. Nothing in this method
			// clears the flag again.
			if (hideBackButton)
			{
				IsBackstageBackButtonDisabled = true;
				var hideBackstageBackButtonAction = new Action(HideBackstageBackButtonWithoutCacheAndOffline);
				if (CheckAccess())
				{
					hideBackstageBackButtonAction();
				}
				else
				{
					Dispatcher.Invoke(hideBackstageBackButtonAction, DispatcherPriority.Normal);
				}
			}

			var action = new Action(() =>
			{
				TabItemAccount.TextBlockAccountMessage.Text = message;
				TabItemAccount.TextBlockSignalRMessage.Text = signalRMessage;

				// A null value leaves the current visibility unchanged; true collapses the SignalR
				// message and false shows it.
				if (hideSignalRMessage != null)
				{					
					TabItemAccount.TextBlockSignalRMessage.Visibility = hideSignalRMessage.Value ? Visibility.Collapsed : Visibility.Visible;
				}
			});

			if (CheckAccess())
			{
				action();
			}
			else
			{
				Dispatcher.Invoke(action, DispatcherPriority.Normal);
			}
		}


		public static void ApplySkin(string skinName)
		{
			// Save new settings
			JalneTroSettingsProvider<JalneTroSettings>.Settings.ActiveSkin = skinName;
			// The skin name is saved even when no window exists yet; it is only applied when
			// Instance is set.
			JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();

			// Apply the new skin
			if (Instance != null)
			{
				try
				{
					var themeHelper = new JalneTroThemeHelper(Instance.Resources);
					themeHelper.ApplyActiveTheme();
				}
				catch (Exception ex)
				{
					// Skin errors are logged and not rethrown, so a bad skin does not stop the
					// caller.
					Trace.TraceError("Couldn't apply skin because of " + ex.ToMessageStack());
				}
			}
		}


		public static object TryFindResource(string key)
		{
			if (Instance == null)
			{
				return null;
			}
			// The cast selects FrameworkElement's instance lookup rather than this static method
			// of the same name.
			return ((FrameworkElement)Instance).TryFindResource(key);
		}


		public static void SetupAndApplySkin()
		{
			// Registers the "ServerSkin" color only when the server supplied a non-blank color,
			// then applies whichever skin is active.
			if (!string.IsNullOrWhiteSpace(JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor))
			{
				// Use provided server skin
				SkinColorDefintions.RegisterSkinColor("ServerSkin", Core.Resources.ResourceDictionaryServerSkin, JalneTroSettingsProvider<JalneTroSettings>.Settings.ServerSkinColor);
			}

			// Apply the active skin
			ApplySkin(JalneTroSettingsProvider<JalneTroSettings>.Settings.ActiveSkin);
		}


		public void HideWindow()
		{
			Hide();
			MemoryManagement.FlushMemory(false, true);
		}


		private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
		{
			// Placement is saved on every close attempt, including ones that only hide the window.
			GetCurrentWindowProperties().Save(WindowRestored);

			if (Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				//if ctrl is pressed shutdown the application
				return;
			}

			// Without left Ctrl the close is cancelled and the window is just hidden, so the
			// application keeps running.
			cancelEventArgs.Cancel = true;
			HideWindow();
		}


		private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			if (Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				// With left Ctrl held the close command ends the application; otherwise it marks
				// the command handled and hides the window.
				Application.Current.Shutdown();
				return;
			}

			e.Handled = true;
			HideWindow();
		}


		private void MainViewLoaded(object sender, RoutedEventArgs e)
		{
			Debug.WriteLine("MainView loaded");

			// Connects the navigation manager to the Ribbon and selects the first tab.
			Ribbon.PreviewMouseDown += navigationManager.Ribbon_PreviewMouseDown;
			navigationManager.Ribbon = Ribbon;
			Ribbon.SelectedTabIndex = 0;

			// Regsiter handler for opening the HTML-Editor
			eventAggregator.GetEvent<OpenEditorEvent>().Subscribe(payload =>
				{
					TemplateEditorController.Instance.OpenTemplateEditor(payload.Id, payload.Sender, payload.SenderLeft, payload.SenderTop);
				});

			// No connection and no cache record available - Therefore Backstage-Back-Button will be deactivated.
			HideBackstageBackButtonWithoutCacheAndOffline();

			// Subscribes for later version changes, then checks once in case a new version was
			// already known at load time.
			ConnectivityManager.ClientVersionChanged += ConnectivityManager_ClientVersionChanged;

			// initial version check
			if (ConnectivityManager.HasNewVersion())
			{
				UpdatePanel.Visibility = Visibility.Visible;
				UpdatePanel_Message.Text = ConnectivityManager.WindowsClientUpdateInfo.GetUpdateMessage(Core.Resources.ClientUpdate_Text);
			}
		}

		private void ConnectivityManager_ClientVersionChanged(object sender, ClientVersionChangedEventArgs e)
		{
			// InvokeAsync queues the update on the UI thread without blocking the thread that
			// raised the event.
			UpdatePanel.Dispatcher.InvokeAsync(() =>
			{
				UpdatePanel.Visibility = Visibility.Visible;
				UpdatePanel_Message.Text = e.Info.GetUpdateMessage(Core.Resources.ClientUpdate_Text);
			});
		}

		public void RestoreMainWindowsPosition()
		{
			// Size, position and state are taken from a newly constructed UserPreferences.
			var userPreferences = new UserPreferences();

			// Restore the stored window size
			Height = userPreferences.WindowHeight;
			Width = userPreferences.WindowWidth;

			// Fix inconsistent window placement
			// Happens if Third party multimonitor-programs (i.e. DisplayFusion) are removed during application runtime.
			// Check top-border...
			var top = userPreferences.WindowTop;
			var noTopBorder = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
			// Only a position past the far edge of the virtual screen is corrected. For example,
			// with VirtualScreenTop 0 and height 1080, a stored top of 1500 becomes 0.
			if (top > noTopBorder)
			{
				Trace.TraceInformation("RestoreMainWindowsPosition - Top '{0}' > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight '{1}' - set Top to 0.", top, noTopBorder);
				top = SystemParameters.VirtualScreenTop;
			}
			Top = top;

			// Check left-border...
			var left = userPreferences.WindowLeft;
			var noLeftBorder = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
			if (left > noLeftBorder)
			{
				Trace.TraceInformation("RestoreMainWindowsPosition - Left '{0}' > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth '{1}' - set Left to 0.", left, noLeftBorder);
				// Here the left value is reset to 0 itself, not to VirtualScreenLeft.
				left = 0;
			}
			Left = left;

			WindowState = userPreferences.WindowState;
			WindowRestored = true;
		}

		private void RibbonBackstage_IsOpenChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only opening the Backstage matters: both tabs get their navigated-to call each time
			// it opens.
			if ((bool)e.NewValue)
			{
				// Backstage (Hide) is opened
				TabItemAccount.InvokeOnNavigatedToInViewModel();
				TabItemOptions.InvokeOnNavigatedToInViewModel();
			}
		}

		/// <summary>
		/// Back-Button of the Backstage is deactivated because back-navigation is not possible due to no connection and no cache record availability.
		/// </summary>
		private void HideBackstageBackButtonWithoutCacheAndOffline()
		{
			if (IsBackstageBackButtonDisabled)
			{
				Trace.TraceInformation("Disable Back-Button on Backstage - no connection and no cache found.");
				// Also turns off Ribbon key tips. This method never turns the button or the key
				// tips back on.
				RibbonBackStageTabControl.IsBackButtonVisible = false;
				Ribbon.IsKeyTipHandlingEnabled = false;
			}
		}

		private void Ribbon_OnIsMinimizedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var ribbon = (Fluent.Ribbon)sender;
			// The window's DataContext becomes that of the currently selected Ribbon tab.
			DataContext = ribbon.SelectedTabItem.DataContext;
		}

		private void Help_OnClick(object sender, RoutedEventArgs e)
		{
			// Falls back to the standard help provider unless both a custom link and a custom
			// title are set.
			if (!HasCustomHelp(out var cusotmHelpLink, out _))
			{
				HelpProvider.Execute(sender);
				return;
			}

			// Custom help link (this is also used for in app help).
			Trace.TraceInformation("HelpLink detected and clicked: '" + cusotmHelpLink + "' (Leading/Trailing white spaces will be removed before invoking the actual Process).");
			var cleanUrl = cusotmHelpLink.Trim();
			try
			{
				// The trimmed link is handed to the shell; any failure is logged and not shown to
				// the user.
				Process.Start(cleanUrl);
			}
			catch (Exception ex)
			{
				Trace.TraceError("CustomHelpLink couldn't be invoked. Error: " + ex.ToMessageStack());
			}
		}

		private void Ribbon_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var originalSource = e.OriginalSource as DependencyObject;
			if (originalSource == null)
			{
				e.Handled = true;
			}

			// Wheel events are marked handled unless they come from inside a BackstageTabItem, so
			// Ribbon scrolling only reaches Backstage content.
			if (originalSource.TryFindParent<BackstageTabItem>() == null)
			{
				e.Handled = true;
			}
		}

		private void SearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			eventAggregator.GetEvent<FocusSearchCommandEvent>().Publish(this);
		}

		private bool HasCustomHelp(out string helpLink, out string helpTitle)
		{
			// Both out values are always assigned from settings, even when the method returns
			// false.
			helpTitle = JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpTitle;
			helpLink = JalneTroSettingsProvider<JalneTroSettings>.Settings.CustomHelpLink;

			if (!string.IsNullOrWhiteSpace(helpLink) && !string.IsNullOrWhiteSpace(helpTitle))
			{
				return true;
			}

			return false;
		}

		private void Help_Loaded(object sender, RoutedEventArgs e)
		{
			// Shows the custom title only when HasCustomHelp finds both title and link.
			if (HasCustomHelp(out _, out var customHelpTitle))
			{
				// Custom help link (this is also used for in app help).
				TextUserAction.Text = customHelpTitle;
				TextUserAction.Visibility = Visibility.Visible;
			}
			else
			{
				TextUserAction.Visibility = Visibility.Collapsed;
			}
		}

		private void AccountName_Click(object sender, RoutedEventArgs e)
		{
			OpenBackstage();
		}

		private void UpdateButton_Click(object sender, RoutedEventArgs e)
		{
			// Nothing happens if update info is missing or its link is blank.
			var updateLink = ConnectivityManager.WindowsClientUpdateInfo?.UpdateWebLink;

			if (!string.IsNullOrWhiteSpace(updateLink))
			{
				Process.Start(updateLink);
			}
		}
	}
}
