/*
 * A borderless, topmost splash window with no taskbar entry that centres itself on the primary
 * screen when loaded. Once its native window exists, and only when the OS major version is above
 * 5, it asks the desktop window manager to extend its frame over the whole client area. Capture
 * renders the window's current visual into a bitmap and writes it to a file, as PNG unless another
 * encoder is passed.
 */
namespace JalneTro.Shell {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Interop;
    using System.IO;

    public class DynamicSplashScreen : Window
    {
        /// <summary>
        /// Passed by reference to DwmExtendFrameIntoClientArea, so the field order must match the
        /// native left, right, top, bottom layout.
        /// </summary>
        public struct Margins
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);

        public DynamicSplashScreen()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            Topmost = true;
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Centres using the window's own Width and Height, so these must be set explicitly;
            // e.g. a screen 1920 wide and Width 600 give Left 660.
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            // this is a hack to reorder the splashscreen on top of the main-window
            Topmost = true;
            Topmost = false;
        }

        public void DropShadow()
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            int val = 2;
            DwmSetWindowAttribute(helper.Handle, 2, ref val, 4);

            // A margin of -1 on every side extends the frame into the entire client area.
            Margins margins = new Margins { bottomHeight = -1, leftWidth = -1, rightWidth = -1, topHeight = -1 };
            DwmExtendFrameIntoClientArea(helper.Handle, ref margins);
            IntPtr mainWindowPtr = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// DropShadow needs a native handle, and WindowInteropHelper reports one only after the
        /// source is initialized, so the call is made here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (Environment.OSVersion.Version.Major > 5)  // Not Windows XP
            {
                DropShadow();
            }
        }

        /// <summary>
        /// Creates an image file of the visible form
        /// </summary>
        /// <param name="filePath">Output image file path</param>
        public void Capture(string filePath)
        {
            Capture(filePath, new PngBitmapEncoder());
        }

        public void Capture(string filePath, BitmapEncoder encoder)
        {
        
            // get a rendering of the visible form
            var bitmap = new RenderTargetBitmap((int)this.Width, (int)this.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);

            // write a snapshot image file
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            // File.Create overwrites any existing file at the path.
            using (Stream stm = File.Create(filePath))
            {
                encoder.Save(stm);
            }
        }
    }
}
