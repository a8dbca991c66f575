/*
 * Shows a borderless, always-on-top WPF window with three centred lines of text, sized and styled
 * from the plugin settings. It opens at the top centre of the primary screen. UpdateData replaces
 * the text from any thread by running on the window's dispatcher and can colour the middle line by
 * performance level. When dragging is enabled in settings, the panel can be moved with the mouse,
 * and a double-click returns it to its starting position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Properties;
using Screen = System.Windows.Forms.Screen;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public class DashboardWindow : Window
    {
        private readonly TextBlock _line1;
        private readonly TextBlock _line2;
        private readonly TextBlock _line3;
        /// <summary>
        /// Starting position, kept so a double-click can put the window back.
        /// </summary>
        private readonly double _initialTop;
        private readonly double _initialLeft;
        private readonly bool enableWindowDrag = Settings.Default.EnableWindowDrag;

        public DashboardWindow()
        {
            Topmost = true;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            this.Width = Settings.Default.WindowWidthInPixels;
            this.Height = Settings.Default.WindowHeightInPixels;
            WindowStartupLocation = WindowStartupLocation.Manual;

            var screen = Screen.PrimaryScreen;
            // Screen bounds are in physical pixels while Left is in device-independent units, so
            // the right edge is divided by the DPI scale before centring; at 150% a 1920-pixel
            // screen becomes 1280 units and a 300-wide window gets Left 490.
            var dpi = VisualTreeHelper.GetDpi(this);
            double screenDpi = dpi.DpiScaleY;
            Top = 1;
            _initialTop = Top;
            Left = (screen.Bounds.Right / screenDpi - this.Width) / 2;
            _initialLeft = Left;

            var panel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Background = new SolidColorBrush(Color.FromRgb(48, 48, 48)),
                Margin = new Thickness(1),
            };
            // Without the drag setting the handler is never attached, so the window stays fixed.
            if (enableWindowDrag)
            {
                panel.MouseLeftButtonDown += Panel_MouseLeftButtonDown;
            }

            _line1 = new TextBlock
            {
                Text = "",
                FontSize = Settings.Default.FontSize,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.LightGray,
                Margin = new Thickness(6, 6, 6, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            _line2 = new TextBlock
            {
                Text = "",
                FontSize = Settings.Default.FontSize,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                Margin = new Thickness(6, 0, 6, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            _line3 = new TextBlock
            {
                Text = "",
                FontSize = Settings.Default.FontSize,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.LightGray,
                Margin = new Thickness(6, 0, 6, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            };

            panel.Children.Add(_line1);
            panel.Children.Add(_line2);
            panel.Children.Add(_line3);

            Content = panel;
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the text is applied on the window's thread.
        /// Levels 0 to 3 give white, green, orange and red, and any other level gives white. The
        /// setting is read on every call; when coloring is off, the middle line keeps its current
        /// colour.
        /// </summary>
        public void UpdateData(int colorLevel, string line1, string line2, string line3)
        {
            Dispatcher.Invoke(() =>
            {
                _line1.Text = line1;
                _line2.Text = line2;
                _line3.Text = line3;
                if (Settings.Default.EnablePerformanceColoring)
                {
                    switch (colorLevel)
                    {
                        case 0:
                            _line2.Foreground = Brushes.White;
                            break;
                        case 1:
                            _line2.Foreground = Brushes.Green;
                            break;
                        case 2:
                            _line2.Foreground = Brushes.Orange;
                            break;
                        case 3:
                            _line2.Foreground = Brushes.Red;
                            break;
                        default:
                            _line2.Foreground = Brushes.White;
                            break;
                    }
                }
            });
        }

        private void Panel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click restores the starting position instead of dragging.
            if (e.ClickCount == 2)
            {
                Top = _initialTop;
                Left = _initialLeft;
            }
            else
            {
                try
                {
                    // DragMove runs until the mouse button is released.
                    DragMove();
                }
                catch
                {
                    // Игнорируем ошибки перетаскивания
                }
            }
        }
    }
}
