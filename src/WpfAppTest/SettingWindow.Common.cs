/*
 * Settings window that swaps its content area between three panels, driven by a side menu of icon
 * entries. Clicking an entry calls setView with that entry's number. setView replaces the hosted
 * control and restyles every menu entry so only the chosen one looks selected. The window opens on
 * the first panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Control.Setting;

namespace WpfAppTest
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
            setView(1);
        }

        /// <summary>
        /// Each call creates a fresh control for the content area, so whatever the previous panel
        /// held is replaced rather than reused. Only 1, 2 and 3 are handled; any other number
        /// changes nothing.
        /// </summary>
        private void setView(int type)
        {
            switch (type)
            {
                // For the chosen entry the icon switches to its _true image, the border turns
                // #0FE3BD and the label turns white. Every other entry gets its _false icon, a
                // white border and #B3000000 text, which is black with alpha 0xB3 (179 of 255,
                // about 70% opacity).
                case 1:
                    content.Content = new SoundControl();
                    // Icon paths are built from the application base directory, so the image
                    // folder must sit beside the executable.
                    igSound.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_sound_true.png");
                    igFont.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_font_false.png");
                    igCaptions.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_captions_false.png");
                    // The translate entry keeps its _false icon and unselected style in all three
                    // cases.
                    igTranslate.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_translate_false.png");

                    brSound.Background=OftenUtils.GetColorBrush("#0FE3BD");
                    brFont.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brCaptions.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brTranslate.Background = OftenUtils.GetColorBrush("#FFFFFF");

                    tbSound.Foreground=OftenUtils.GetColorBrush("#FFFFFF");
                    tbFont.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbCaptions.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbTranslate.Foreground = OftenUtils.GetColorBrush("#B3000000");

                    break;
                case 2:
                    // Case 2 selects the font entry with the same pattern.
                    content.Content = new FontControl();
                    igSound.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_sound_false.png");
                    igFont.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_font_true.png");
                    igCaptions.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_captions_false.png");
                    igTranslate.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_translate_false.png");

                    brSound.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brFont.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    brCaptions.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brTranslate.Background = OftenUtils.GetColorBrush("#FFFFFF");

                    tbSound.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbFont.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                    tbCaptions.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbTranslate.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 3:
                    // Case 3 selects the captions entry with the same pattern.
                    content.Content = new CaptionsControl();
                    igSound.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_sound_false.png");
                    igFont.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_font_false.png");
                    igCaptions.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_captions_true.png");
                    igTranslate.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_translate_false.png");

                    brSound.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brFont.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    brCaptions.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    brTranslate.Background = OftenUtils.GetColorBrush("#FFFFFF");

                    tbSound.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbFont.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    tbCaptions.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                    tbTranslate.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window.
            this.Close();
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
