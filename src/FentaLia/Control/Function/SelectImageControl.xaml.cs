/*
 * Switches a content area between an image panel and an image-history panel, starting on the image
 * panel. Clicking either tab border calls InitView, which builds the chosen panel and swaps the
 * two tabs' background and text colors so the selected tab is highlighted.
 */
using QualaRio.Utils;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// SelectImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImageControl
    {
        public SelectImageControl()
        {
            InitializeComponent();

            InitView(true);
        }

        /// <summary>
        /// True selects the image tab and false the history tab; each branch sets all four brushes,
        /// so no old highlight is left behind.
        /// </summary>
        private void InitView(bool isFunction)
        {
            if (isFunction)
            {
                // A new panel is built on every call, so clicking the tab that is already selected
                // still replaces the panel and loses its earlier state.
                Content.Content = new ImageControl();

                BrImage.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                TbImage.Foreground = OftenUtlis.ColorToBrush("#63B893");

                BrHistory.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                TbHistory.Foreground = OftenUtlis.ColorToBrush("#B3000000");
            }
            else
            {
                Content.Content = new ImageHistoryControl();

                BrImage.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                TbImage.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                BrHistory.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                TbHistory.Foreground = OftenUtlis.ColorToBrush("#63B893");
            }
        }

        private void BrImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(true);
        }

        private void BrHistory_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(false);
        }
    }
}
