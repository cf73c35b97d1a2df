/*
 * Tray tooltip control showing update status through three string dependency properties: the
 * message text and two gradient colours. SetTooltip fills all three with either an
 * updates-available message or an up-to-date message, each with its own colour pair. In both cases
 * it sets the image to the same product icon.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace GALNEREN.Update.Client
{
    public partial class ToolTip : UserControl
    {
        /// <summary>
        /// The empty-string default makes the getter return "" rather than null until a value is
        /// set.
        /// </summary>
        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(ToolTip), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// WPF bindings and styles call SetValue directly, bypassing this wrapper, so logic added
        /// to the accessors would not always run.
        /// </summary>
        public string InfoText
        {
            get
            {
                return (string)(GetValue(InfoTextProperty));
            }

            set
            {
                SetValue(InfoTextProperty, value);
            }
        }

        /// <summary>
        /// The colours are stored as strings in #AARRGGBB form, not as Color values.
        /// </summary>
        public static readonly DependencyProperty GradientStartProperty = DependencyProperty.Register("GradientStart", typeof(string), typeof(ToolTip), new FrameworkPropertyMetadata(""));

        public string GradientStart
        {
            get
            {
                return (string)(GetValue(GradientStartProperty));
            }

            set
            {
                SetValue(GradientStartProperty, value);
            }
        }

        public static readonly DependencyProperty GradientEndProperty = DependencyProperty.Register("GradientEnd", typeof(string), typeof(ToolTip), new FrameworkPropertyMetadata(""));

        public string GradientEnd
        {
            get
            {
                return (string)(GetValue(GradientEndProperty));
            }

            set
            {
                SetValue(GradientEndProperty, value);
            }
        }

        public ToolTip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call overwrites InfoText first, so repeated calls never pile up old lines.
        /// </summary>
        public void SetTooltip(bool pUpdates, string installedVersion = "", string latestVersion = "")
        {
            if (pUpdates)
            {
                InfoText = "Updates are available for your LSS products.";
                // Both versions must be non-empty for either line to appear. For example, (true,
                // "1.2", "1.3") yields four lines: the notice, "Installed Version: 1.2", "Latest
                // Version:1.3" and the click prompt.
                if (installedVersion != string.Empty && latestVersion != string.Empty)
                {
                    InfoText = InfoText + Environment.NewLine + "Installed Version: " + installedVersion;
                    InfoText = InfoText + Environment.NewLine + "Latest Version:" + latestVersion;
                }
                InfoText = InfoText + Environment.NewLine + "Click to perform these updates.";
                GradientStart = "#FFCC0027";
                GradientEnd = "#FF7F0018";
                // ToImageSource creates a new image from the icon handle on every call.
                image.Source = GALNEREN.Update.Client.Properties.Resources.WINLSS.ToImageSource();
            }
            else
            {
                // Any version arguments are ignored when no updates are pending.
                InfoText = "All of your LSS products are up to date.";
                GradientStart = "#FF00B645";
                GradientEnd = "#FF00481B";
                image.Source = GALNEREN.Update.Client.Properties.Resources.WINLSS.ToImageSource();
            }
        }
    }
}
