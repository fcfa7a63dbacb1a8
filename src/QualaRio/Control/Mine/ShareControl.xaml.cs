/*
 * Shows the signed-in user's nickname, fetches a configured value from the server, renders it as a
 * QR code and lets the user copy it. The constructor fills in the name synchronously and then
 * starts the async fetch. The fetched string is kept in address, which the copy handler checks
 * first, so clicking before the fetch finishes or after it fails shows a tip instead of copying.
 */
using FentaLia.WindowXaml;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using QualaRio.Network;
using QualaRio.NetBean;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace QualaRio.Control.Mine
{
    /// <summary>
    /// ShareControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShareControl : System.Windows.Controls.UserControl
    {
        private string address;

        public ShareControl()
        {
            InitializeComponent();
            InitName();
            InitData();
        }

        private void InitName()
        {
            var userInfo = UserUtils.GetUserInfo();
            if (userInfo != null)
            {
                // The nickname is shown with an '@' prefix. With no user info, the text block
                // keeps its XAML content.
                var userName = userInfo.NickName;
                userName = '@' + userName;
                TbUserName.Text = userName;
            }
        }

        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...");
            try
            {
                var asyncBean = await NetworkManager.GetAsync<List<ContactBean>>("api/SysConfig/GetByCode", new { code = "WEBSITE" });
                LoadingOverlay.Hide();
                if (asyncBean != null)
                {
                    if (asyncBean.Count > 0)
                    {
                        // Only the first entry's Value is used. An empty list leaves address null
                        // and the QR image unset, and no message is shown.
                        address = asyncBean[0].Value;
                        if (!string.IsNullOrEmpty(address))
                        {
                            IgCode.Source = OftenUtlis.CreateQRCode(address);
                        }
                    }
                }
                else
                {
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(address))
            {
                OftenUtlis.ShowTips("获取信息失败，请重试");
                return;
            }
            OftenUtlis.CopyText(address);
        }
    }
}
