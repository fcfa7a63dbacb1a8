/*
 * A settings page that swaps its content between sound, font and caption panels. setView builds a
 * fresh panel for the chosen tab and recolors all three tab headers so only the chosen one is
 * highlighted. Each header's click handler calls it with that tab's number, and the constructor
 * opens tab 1.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Control.Setting;

namespace WpfAppTest.Control
{
    /// <summary>
    /// SettingControl.xaml 的交互逻辑：主界面的设置页（声音、字体、字幕设置，同 SettingWindow）
    /// </summary>
    public partial class SettingControl : UserControl
    {
        public SettingControl()
        {
            InitializeComponent();
            setView(1);
        }

        private void setView(int type)
        {
            // A type other than 1 to 3 keeps the current panel but leaves no tab highlighted.
            switch (type)
            {
                case 1:
                    // A new instance is made on each switch, so returning to a tab rebuilds its
                    // panel instead of reusing the old one.
                    content.Content = new SoundControl();
                    break;
                case 2:
                    content.Content = new FontControl();
                    break;
                case 3:
                    content.Content = new CaptionsControl();
                    break;
            }
            // Example: type 2 gives the font tab a teal background and white text, while the other
            // two get white backgrounds and black text at about 70% opacity (alpha B3).
            brSound.Background = OftenUtils.GetColorBrush(type == 1 ? "#0FE3BD" : "#FFFFFF");
            brFont.Background = OftenUtils.GetColorBrush(type == 2 ? "#0FE3BD" : "#FFFFFF");
            brCaptions.Background = OftenUtils.GetColorBrush(type == 3 ? "#0FE3BD" : "#FFFFFF");
            tbSound.Foreground = OftenUtils.GetColorBrush(type == 1 ? "#FFFFFF" : "#B3000000");
            tbFont.Foreground = OftenUtils.GetColorBrush(type == 2 ? "#FFFFFF" : "#B3000000");
            tbCaptions.Foreground = OftenUtils.GetColorBrush(type == 3 ? "#FFFFFF" : "#B3000000");
        }

        private void brSound_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setView(1);
        }

        private void brFont_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setView(2);
        }

        private void brCaptions_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setView(3);
        }
    }
}
