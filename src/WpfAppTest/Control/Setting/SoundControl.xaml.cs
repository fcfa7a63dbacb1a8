/*
 * Switches the audio source between microphone and system sound and lists the matching devices in
 * a combo box. InitView reads the stored settings, then calls IsMic with isSet false, so startup
 * only draws the view and does not write the setting back. The two source cards call IsMic with
 * isSet true, which also saves the choice. Every IsMic call restyles both cards, reloads the
 * device list, selects its first entry and publishes an EventSet with SetType 0.
 */
using System;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Model;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control.Setting
{
    /// <summary>
    /// SoundControl.xaml 的交互逻辑
    /// </summary>
    public partial class SoundControl : UserControl
    {
        public SoundControl()
        {
            InitializeComponent();
            InitView();
            
            
        }

		/// <summary>
		/// Task.Run keeps the settings read off the UI thread, and the await resumes on the UI
		/// thread, where the controls may be changed; with no settings record the view falls back
		/// to system sound.
		/// </summary>
		private async void InitView()
        {
            SetBasicBean setBasicBean = null;
            await Task.Run(() =>
            {
                setBasicBean = SetBasicManager.Instance.GetData();
            });
            if (setBasicBean != null)
            {
                // Only a stored IsMic of 1 selects the microphone; any other value means system
                // sound.
                IsMic(setBasicBean.IsMic==1,false);
            }
			else
            {
				IsMic(false, false);
			}
        }

        /// <summary>
        /// The two branches are mirror images: the chosen card gets the tint, no border and the
        /// check icon, and the other card gets a grey background, a 1-pixel border and no icon.
        /// </summary>
        private async void IsMic(bool isMic,bool isSet)
        {
            if (isMic)
            {
                brMic.Background = OftenUtils.GetColorBrush("#1A0FE3BD");
                brMic.BorderBrush = null;
                brMic.BorderThickness = new Thickness(0);
                tbMic.Foreground=OftenUtils.GetColorBrush("#FF0FE3BD");
                igMic.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_select.png");

                brSystem.Background = OftenUtils.GetColorBrush("#FFFAFAFA");
                brSystem.BorderBrush = OftenUtils.GetColorBrush("#4D000000");
                brSystem.BorderThickness = new Thickness(1);
                tbSystem.Foreground = OftenUtils.GetColorBrush("#E6000000");
                igSystem.Source = null;

                // Microphone mode lists input devices and system mode lists output devices.
                cb.ItemsSource =OftenUtils.GetInDeviceList();

                if (isSet)
                {
                    // Awaited, so the event below is published only after SetMic completes.
                    await SetBasicManager.Instance.SetMic(Config.True);
                }
            }
            else
            {
                brSystem.Background = OftenUtils.GetColorBrush("#1A0FE3BD");
                brSystem.BorderBrush = null;
                brSystem.BorderThickness = new Thickness(0);
                tbSystem.Foreground = OftenUtils.GetColorBrush("#FF0FE3BD");
                igSystem.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_select.png");

                brMic.Background = OftenUtils.GetColorBrush("#FFFAFAFA");
                brMic.BorderBrush = OftenUtils.GetColorBrush("#4D000000");
                brMic.BorderThickness = new Thickness(1);
                tbMic.Foreground = OftenUtils.GetColorBrush("#E6000000");
                igMic.Source = null;
                cb.ItemsSource = OftenUtils.GetOutDeviceList();


                if (isSet)
                {
                    await SetBasicManager.Instance.SetMic(Config.False);
                }

            }
            // Set after ItemsSource is replaced, so the first device is selected and displayed by
            // its Name, with Value as the selected value.
            cb.SelectedValuePath = "Value";
            cb.DisplayMemberPath = "Name";
            cb.SelectedIndex = 0;

            FentaLia.Common.SimpleEventBus.Publish<EventSet>(new EventSet { IsSend=true, SetType = 0});
        }

        

        private void mic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsMic(true,true);
        }

		

		private void system_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsMic(false,true);

        }

        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

           
            
        }
    }
}
