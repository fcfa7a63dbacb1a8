/*
 * Shows the installed version from settings. When the button is clicked, it asks the server for
 * the latest version record. If the record is enabled and its code is higher than the stored
 * version code, a dialog shows the release notes and the package link along with the record's
 * force flag; otherwise a toast reports the outcome. A RestSharp helper writes a downloaded
 * response body to a fixed path.
 */
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.Common;
using System.IO;
using WpfAppTest.Contant;

namespace WpfAppTest.Control
{
    /// <summary>
    /// VersionControl.xaml 的交互逻辑
    /// </summary>
    public partial class VersionControl : UserControl
    {
        public VersionControl()
        {
            InitializeComponent();
            initView();
        }

        private void initView()
        {

            // Reads the stored version string on each construction and shows it after a V prefix.
            version.Text = "当前版本：V" + SettingTagUtils.GetKeyValue(Config.Version);
        }
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            await getVersionAsync();
        }

        /// <summary>
        /// 下载文件到制定位置
        /// </summary>
        /// <param name="url">地址</param>
        /// <returns></returns>
        private async Task doloadFileAsync(string url)
        {
            // The raw bytes are written only on HTTP 200; any other status shows the client's
            // error message. The target folder must already exist, or WriteAllBytes throws.
            RestClient client = new RestClient();
            RestRequest request = new RestRequest(url); // 目标URL

            // 执行请求并获取响应
            RestResponse response = await client.ExecuteAsync(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // 保存文件
                File.WriteAllBytes(@"C:\软件\test.png", response.RawBytes);

            }
            else
            {
                MessageBox.Show($"下载失败: {response.ErrorMessage}");
            }

        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <returns></returns>
        private async Task getVersionAsync()
        {
            BaseResponse<VersionBean> baseResponse = await HttpUtils.BaseGetAsync<VersionBean>(HttpUrl.GetVersion);
            if (baseResponse != null)
            {
                if (baseResponse.IsSucceed)
                {
                    VersionBean versionBean = baseResponse.Result;
                    if (versionBean != null)
                    {
                        if (versionBean.Enable)
                        {
                            // Compares integer codes, not version strings. A stored 12 against a
                            // server 13 opens the dialog, while 13 against 13 reports that the app
                            // is up to date. Convert.ToInt32 throws on a non-numeric stored value,
                            // and a disabled record shows nothing at all.
                            if (Convert.ToInt32(SettingTagUtils.GetKeyValue(Config.VersionCode)) < versionBean.Code)
                            {
                                TipsCommonWindow tc = new TipsCommonWindow(1, "提示", versionBean.Content, "复制链接，网页下载", versionBean.Package, (bool)versionBean.IsForce);
                                tc.ShowDialog();
                            }
                            else
                            {
 
                                OftenUtils.ShowToast("当前已经是最新版，暂无更新");
                            }
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("暂无相关更新信息");
                    }

                }
                else
                {
                    // A failed response shows the server's own message.
                    OftenUtils.ShowToast(baseResponse.Message);
                }
            }
            else
            {
                OftenUtils.ShowToast("网络请求失败，请稍后重试");
            }

        }
    }
}
