using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace GALNEREN.Update.Client
{
    /// <summary>
    /// Interaction logic for Balloon.xaml
    /// </summary>
    public partial class Balloon : UserControl
    {
        private bool isClosing = false;
        private Delegate _OpenUpdateForm;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// openUpdateForm is invoked with no arguments on a left click, so it must be a delegate that
        /// takes no parameters; otherwise DynamicInvoke throws.
        /// </summary>
        public Balloon(Delegate openUpdateForm)
        {
            this.InitializeComponent();
            IntPtr hBitmap = GALNEREN.Update.Client.Properties.Resources.Close.GetHbitmap();
            imgClose.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The BitmapSource holds its own copy of the pixels, so the GDI bitmap can go.
            DeleteObject(hBitmap);
            imgMain.Source = GALNEREN.Update.Client.Properties.Resources.WINLSS.ToImageSource();

            Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
            this._OpenUpdateForm = openUpdateForm;
        }

        /// <summary>
        /// By subscribing to the <see cref="BalloonClosingEvent"/>
        /// and setting the "Handled" property to true, we suppress
        /// the popup's regular closing.
        /// </summary>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // The popup stays open after this. The FadeOut storyboard that BalloonClosing starts
            // in XAML closes it later in OnFadeOutCompleted.
            e.Handled = true;

            // if we want to animate the closing process, we need to keep
            // the popup alive, so we only set the isClosing flag here...
            isClosing = true;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //get the tray icon we've been clicking on and hide the balloon
            Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            //if the balloon is already closing, don't reset the timer.
            if (isClosing)
                return;

            //if the cursor has entered back in the balloon after it was
            //starting to fade, then we can restart the close timer
            //to give the user time to react
            Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }

        /// <summary>
        /// The parent is assumed to be a Popup; any other parent makes this cast throw.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            //this happens after the fade-out storyboard ends
            ((System.Windows.Controls.Primitives.Popup)this.Parent).IsOpen = false;
        }

        private void grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the close image also reach the grid, so this check keeps them from opening
            // the update form.
            if (!imgClose.IsMouseOver)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this._OpenUpdateForm.DynamicInvoke();
                }
            }
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            //if the balloon is already closing, don't restart the timer.
            if (isClosing)
                return;

            //if the cursor has exited the balloon, then we can restart the close timer at 10 seconds
            Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).SetBalloonCloseTimer(10000);
        }
    }
}
