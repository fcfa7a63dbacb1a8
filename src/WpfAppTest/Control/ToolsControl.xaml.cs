/*
 * Hosts a tools panel. On construction it fetches banner entries from the server and adds them
 * three times to an observable list bound to the banner control. Clicking a banner opens a URL, a
 * binding dialog or a product window, depending on the entry's Type. Most feature tiles run the
 * same gate: refresh user info, check login, check the balance with a number that differs per
 * tile, then open that feature's window or send the user to recharge. Only the screen-cut window
 * is kept in a field and reused until setWinNull clears it, and the hover handlers open and close
 * each image's tooltip.
 */
using Azure.AI.TextAnalytics;
using FentaLia.window;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.window;

namespace WpfAppTest.Control
{
    /// <summary>
    /// ToolsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsControl : UserControl
    {
        /// <summary>
        /// Display list bound to the banner in the constructor and filled by GetBanner. Because it
        /// is observable, items added after binding appear without rebinding.
        /// </summary>
        private ObservableCollection<ShowBannerBean> ShowBannerBeans = new ObservableCollection<ShowBannerBean>();
        /// <summary>
        /// Single reused screen-cut window. It is null until the first click on its tile, and null
        /// again after setWinNull.
        /// </summary>
        private ScreenCutWindow screenCutWindow = null;
        /// <summary>
        /// Raw entries from the last successful banner fetch. Image_MouseLeftButtonDown looks up
        /// the clicked name here, so it is still null while the fetch is pending or after it
        /// failed.
        /// </summary>
        private List<BannerBean> BannerBeans = null;
        /// <summary>
        /// Endpoint and key are read only by InitLans to build the Text Analytics client.
        /// </summary>
        private const string endpoint = "https://language-detect.example/";
        private const string key = "YOUR_TEXT_ANALYTICS_KEY";
        /// <summary>
        /// Binding happens before the fetch so items added later appear. GetBanner is async void,
        /// so the constructor returns before any banner data arrives.
        /// </summary>
        public ToolsControl()
        {
            InitializeComponent();
            banner.ItemsSource = ShowBannerBeans;
            banner.Loaded += (sender, e) =>
            {
                // Shifts the banner strip 3 device-independent units once it has been laid out.
                // Before Loaded, the scroll viewer has no extent to scroll.
                scrollViewer.ScrollToHorizontalOffset(3);
            };
            GetBanner();
        }


        /// <summary>
        /// 移动端
        /// </summary>
        private void goApp()
        {
             // Builds a two-line message whose second line is the GW_URL address. The \n is then
             // swapped for the platform newline so the dialog shows the break, and the dialog
             // receives the same URL as the value its button copies.
             String messageString = "请下载移动App,下载官网" + "\n" + HttpUrl.GW_URL;
            messageString = messageString.Replace("\n", Environment.NewLine);
            TipsCommonWindow tipsCommonWindow = new TipsCommonWindow(1, "提示", messageString, "复制链接", HttpUrl.GW_URL, false);
            tipsCommonWindow.ShowDialog();

        }

        /// <summary>
        /// Drops the reference so the next click on the screen-cut tile creates a new window
        /// instead of calling showWindow on the old instance.
        /// </summary>
        public void setWinNull()
        {
            if (screenCutWindow != null)
            {
                screenCutWindow = null;
            }
        }

        /// <summary>
        /// Hands the link's absolute URI to the shell, which opens it with the system's default
        /// handler. UseShellExecute must be true for a URL to be started as a file name.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            string uri = e.Uri.AbsoluteUri;
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = uri;
            psi.UseShellExecute = true; // 这个属性设置为true以使用操作系统的默认程序打开URL
            Process.Start(psi);
        }


        /// <summary>
        /// 获取
        /// </summary>
        private async void GetBanner()
        {
            // A null response and a failed response both collapse the banner; only a successful
            // one shows it.
            BaseResponse<List<BannerBean>> baseResponse = await HttpUtils.BaseGetAsync<List<BannerBean>>(HttpUrl.GetBanner);
            if (baseResponse != null)
            {


                if (baseResponse.IsSucceed)
                {
                    BannerBeans = baseResponse.Result;

                    // Adds the whole list three times in order. With entries A and B, the display
                    // list becomes A, B, A, B, A, B.
                    for (int i = 0; i < 3; i++)
                    {
                        foreach (BannerBean banner in BannerBeans)
                        {
                            // Each image is created from its URL here. If the URL cannot be
                            // parsed, GetImageFromUrl returns null and that item has no image.
                            ShowBannerBeans.Add(new ShowBannerBean(banner.Name, banner.Type, GetImageFromUrl(banner.BannerUrl)));
                        }
                    }

                    banner.Visibility = Visibility.Visible;
                }
                else
                {
                    banner.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                banner.Visibility = Visibility.Collapsed;
            }
        }


        ///网络图片
        private ImageSource GetImageFromUrl(string url)
        {
            // The bitmap is loaded from the absolute URL. OnLoad keeps the decoded pixels once
            // downloaded, and IgnoreImageCache bypasses WPF's shared image cache, so a changed
            // image at the same URL is fetched again. A relative or malformed URL makes the Uri
            // constructor throw; the error is logged and null is returned.
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(url, UriKind.Absolute);
                image.CacheOption = BitmapCacheOption.OnLoad; // 缓存图片
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache; // 忽略图片缓存
                image.EndInit();
                return image;
            }
            catch (Exception e)
            {
                OftenUtils.InsertLog("加载网络图片：", e.ToString());
                return null;
            }


        }


        /// <summary>
        /// Finds the clicked banner by comparing the image's Tag with each entry's Name. The loop
        /// breaks on the first match, so duplicate names always resolve to the earliest entry.
        /// </summary>
        private async void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 获取 Image 的 Tag SenderClickResult
            string resultTag = ((Image)sender).Tag.ToString();
            if (!string.IsNullOrEmpty(resultTag))
            {
                // An empty url after the loop means no entry matched or the matched entry had no
                // address. Both cases show the same failure toast as an empty tag.
                string url = "";
                int type = 0;
                foreach (BannerBean banner in BannerBeans)
                {
                    if (resultTag.Equals(banner.Name))
                    {
                        url = banner.Address;
                        type = banner.Type;
                        break;
                    }

                }

                if (!string.IsNullOrEmpty(url))
                {
                    // Types 1 and 2 open the address in the default browser. Type 6 opens the
                    // binding dialog unless the account is already bound, and type 10 passes the
                    // address to the product window. Any other type does nothing.
                    if (type == 1 || type == 2)
                    {
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = url;
                        psi.UseShellExecute = true; // 这个属性设置为true以使用操作系统的默认程序打开URL
                        Process.Start(psi);
                    }
                    else if (type == 6)
                    {
                        //绑定学霸卡
                        if (await OftenUtils.IsBindCodeAsync())
                        {
                            OftenUtils.ShowToast("该账号已经绑定学霸卡");
                        }
                        else
                        {
                            BindStudyWindow bindStudyWindow = new BindStudyWindow();
                            bindStudyWindow.ShowDialog();
                        }
                    }
                    else if (type == 10)
                    {
                        ProductInfoWindow productInfoWindow = new ProductInfoWindow(url);
                        productInfoWindow.ShowDialog();
                    }
                }

                else
                {
                    OftenUtils.ShowToast("获取轮播信息失败");
                }


            }
            else
            {
                OftenUtils.ShowToast("获取轮播信息失败");
            }

        }

        /// <summary>
        /// Tile gated by login and IsHaveMoney(4). The window is opened through a static ShowWindow
        /// instead of a new instance.
        /// </summary>
        private async void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(4))
                {
                    SiFunctionWindow.ShowWindow();
                }
                else
                {
                    OftenUtils.GoRechare();
                }
                    
            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }


        }

        /// <summary>
        /// Screen-cut tile. It reuses the stored window through showWindow, or creates one with
        /// this control as its argument and stores it, so repeated clicks do not open duplicates
        /// while the field is set.
        /// </summary>
        private async void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
             
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(3))
                {
                    if (screenCutWindow != null)
                    {
                        screenCutWindow.showWindow();
                    }
                    else
                    {
                        screenCutWindow = new ScreenCutWindow(this);
                        screenCutWindow.Show();
                    }
                }
                else
                {
                    OftenUtils.GoRechare();
                }
  
            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }



        }

         

        /// <summary>
        /// Document tile, gated with IsHaveMoney(5). The window is modal, so this handler stays
        /// suspended until the window closes.
        /// </summary>
        private async void Grid_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(5))
                {
                    DocumentWindow documentWindow = new DocumentWindow();
                    documentWindow.ShowDialog();
                }
                else
                {
                    OftenUtils.GoRechare();
                }
            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }

        }

        /// <summary>
        /// Image translation tile, gated with IsHaveMoney(6). Its window is also modal.
        /// </summary>
        private async void Grid_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {

            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(6))
                {


                    ImageTranslateWindow imageTranslateWindow = new ImageTranslateWindow();
                    imageTranslateWindow.ShowDialog();


                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }



        }

        /// <summary>
        /// 实时提词
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Grid_MouseLeftButtonDown_4(object sender, MouseButtonEventArgs e)
        {
            // This window is modeless, so each click while one is already open creates another
            // instance.
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(6))
                {
                    FentaLia.window.HeadsetWindow headsetWindow = new HeadsetWindow();
                    headsetWindow.Show();


                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }



        }

        /// <summary>
        /// 听译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Grid_MouseLeftButtonDown_5(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(6))
                {
                    // This window is modeless as well, so every passing click adds a new instance.
                    window.TextToVoice textToVoice = new window.TextToVoice();
                    textToVoice.Show();


                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }
        }

        /// <summary>
        /// Ai面试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Grid_MouseLeftButtonDown_6(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(6))
                {

                    // Another modeless window; each passing click adds a new instance.
                    FentaLia.window.AiInterview aiInterview = new FentaLia.window.AiInterview();

                    aiInterview.Show();

                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }
        }

        /// <summary>
        /// Unlike the Grid tiles, these three border handlers skip the login check. They only test
        /// the balance before showing the mobile-app download prompt.
        /// </summary>
        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (await OftenUtils.IsHaveMoney(6))
            {
                goApp();
            }
            else
            {
                OftenUtils.GoRechare();
            }
        }

        private async void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            if (await OftenUtils.IsHaveMoney(6))
            {
                goApp();
            }
            else
            {
                OftenUtils.GoRechare();
            }
        }

        private async void Border_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            if (await OftenUtils.IsHaveMoney(6))
            {
                goApp();
            }
            else
            {
                OftenUtils.GoRechare();
            }
        }

        private async void Border_MouseLeftButtonDown_4(object sender, MouseButtonEventArgs e)
        {
            // The language-detection call inside InitLans is synchronous, so the UI thread waits
            // until the service answers.
            InitLans();
            return;
        }


        /// <summary>
        /// Builds a Text Analytics client from the endpoint and key constants and detects the
        /// language of one fixed sample sentence. It then toasts the detected name, the ISO 639-1
        /// code and the confidence score. A network or credential failure throws out of
        /// DetectLanguage, and this method does not catch it.
        /// </summary>
        private void InitLans()
        {
            // 设置Azure资源的端点和订阅密钥

            var credential = new Azure.AzureKeyCredential(key);

            // 创建TextAnalyticsClient实例
            var client = new TextAnalyticsClient(new Uri(endpoint), credential);

            // 检测文本语言
            DetectedLanguage detectedLanguage = client.DetectLanguage("你好现在在干嘛呢？");

            OftenUtils.ShowToast(detectedLanguage.Name + "关键值" + detectedLanguage.Iso6391Name + "关键值" + detectedLanguage.ConfidenceScore.ToString());
        }

        /// <summary>
        /// In each hover pair, Enter opens and Leave closes the image's own tooltip. The cast
        /// requires the ToolTip property to hold a ToolTip object rather than plain content.
        /// </summary>
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_1(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave_1(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_2(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave_2(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_3(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave_3(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_4(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave_4(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_5(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        private void Image_MouseLeave_5(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        /// <summary>
        /// 面试面试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeave_8(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }
        /// <summary>
        /// 面试面试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseEnter_8(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        /// <summary>
        /// Opens the GW_URL site in the default browser, the same way the hyperlink handler does.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = HttpUrl.GW_URL;
            psi.UseShellExecute = true; // 这个属性设置为true以使用操作系统的默认程序打开URL
            Process.Start(psi);
        }

        private async void Grid_MouseLeftButtonDown_7(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(6))
                {

                    // The microphone state from IsMicAsync is awaited first and then passed to the
                    // voice window's constructor.
                    FentaLia.WindowXaml.OVoiceWindow voiceWindow = new FentaLia.WindowXaml.OVoiceWindow(await OftenUtils.IsMicAsync());
                    voiceWindow.ShowDialog();


                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }
        }

        private void Image_MouseLeave_6(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void Image_MouseEnter_6(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = true;
        }

        /// <summary>
        /// Opens a live-interview window with no login or balance check, unlike the other tiles.
        /// </summary>
        private void Grid_MouseLeftButtonDown_8(object sender, MouseButtonEventArgs e)
        {
            LiveInterviewWindow liveInterviewWindow = new LiveInterviewWindow();
            liveInterviewWindow.Show();
        }

        /// <summary>
        /// Same gate as the first tile, using IsHaveMoney(4), and opens the window through its
        /// static ShowWindow.
        /// </summary>
        private async void Grid_MouseLeftButtonDown_9(object sender, MouseButtonEventArgs e)
        {
            OftenUtils.GetUserInfo();
            if (await OftenUtils.IsLoginAsync())
            {
                if (await OftenUtils.IsHaveMoney(4))
                {
                    DoubleWindow.ShowWindow();

                }
                else
                {
                    OftenUtils.GoRechare();
                }

            }
            else
            {
                OftenUtils.ShowToast("请先登录");
            }


        }
    }
}
