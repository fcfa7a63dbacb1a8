/*
 * Shows the user's nickname and a QR code for a link fetched from HttpUrl.GetByCode with the code
 * WEBSITE, and copies that link to the clipboard on request. The constructor starts SetName and
 * getData without awaiting them, so the window appears first and each fills its control when its
 * work ends. address is the state shared between getData and the copy handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FentaLia.Sqlite;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using QualaRio.Utils;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// ShareCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareCodeWindow : Window
    {
        /// <summary>
        /// Stays null until getData receives a non-empty list; the copy handler checks this to
        /// report failure instead of copying.
        /// </summary>
        private string? address;
        public ShareCodeWindow()
        {
            InitializeComponent();
            SetName();
            getData();
        }

        private async void SetName()
        {
            FentaLia.SqliteBean.UserBean? userBean = null;
            // GetBasicData runs on the thread pool, and the continuation comes back to the UI
            // thread where tbUserName is set; a null nickname gives just "@".
            await Task.Run(() =>
            {
                userBean = UserManager.Instance.GetBasicData();
            });
            if (userBean != null)
            {
                var name = userBean.NickName??"";
                name = "@" + name;
                tbUserName.Text = name;
            }
        }

        private async void getData()
        {
            var dic = new Dictionary<string, string> { { "code", "WEBSITE" } };
            var baseResp = await HttpUtils.BaseGetAsync<List<ContactBean>>(HttpUrl.GetByCode, dic, true);
            if (baseResp != null)
            {
                if (baseResp.IsSucceed)
                {
                    List<ContactBean> lisTBean = baseResp.Result;
                    if (lisTBean != null && lisTBean.Count > 0)
                    {
                        // Only the first entry's value is used, both for the QR code and for
                        // copying.
                        address = lisTBean[0].Value;
                        code.Source = OftenUtils.CreateQRCode(address);
                    }
                }
                else
                {
                    OftenUtils.ShowToast(baseResp.Message);
                }
            }
            else
            {
                OftenUtils.ShowToast("网络请求失败，请稍后重试");
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (address != null)
            {
                ClipboardUtils.TrySetClipboardText(address);
                OftenUtils.ShowToast("复制成功");
            }
            else
            {
                OftenUtils.ShowToast("获取信息失败，请重试");
            }
        }
    }
}
