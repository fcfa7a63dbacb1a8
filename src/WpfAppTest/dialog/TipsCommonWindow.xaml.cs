/*
 * General prompt window whose single action button behaves by type: 1 copies a value to the
 * clipboard, 2 publishes an event on SimpleEventBus. When isForce is set, the close image is
 * hidden and type 1 ends the whole process after copying.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using QualaRio.Utils;

namespace WpfAppTest.dialog
{
    /// <summary>
    /// TipsCommonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipsCommonWindow : Window
    {
        private int type;
        private string copyValue;
        private bool isForce;
        public TipsCommonWindow(int type,string title,string desc, string btString,string copyValue,bool isForce)
        {
            InitializeComponent();
            this.type = type;
            this.title.Text = title;
            this.desc.Text = desc;
            btDesc.Text = btString;
            this.copyValue = copyValue;
            this.isForce = isForce;

            if(isForce)
            {
                // Hidden rather than Collapsed, so the image keeps its layout space and the rest
                // of the dialog does not shift.
                igClose.Visibility = Visibility.Hidden;
            }
            else
            {
                igClose.Visibility = Visibility.Visible;
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (type)
            {
                case 1:
                    ClipboardUtils.TrySetClipboardText(copyValue);
                    this.Close();
                    // Environment.Exit(0) ends the process here, so the toast below is shown only
                    // when isForce is false.
                    if(isForce)
                    {
                        System.Environment.Exit(0);
                    }
                    OftenUtils.ShowToast("复制成功");
                    break;
                // Publishes an EventMain with MainType 4 and closes. A type other than 1 or 2 does
                // nothing and leaves the window open.
                case 2:
                    FentaLia.Common.SimpleEventBus.Publish(new FentaLia.Model.EventMain() { IsSend = true, MainType =4 });
                    this.Close();
                    break;
            }
        }
    }
}
