/*
 * Window that loads study info from the server and shows it as text and a QR code, with copy,
 * share and navigation actions. The constructor starts GetStudyInfo without awaiting it, so the
 * window opens while the request runs under the loading overlay. A successful reply fills
 * studyCode and shareAddress, which the click handlers share. Until then both are null, and each
 * handler that uses them first checks studyCode and shows a toast instead.
 */
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using QualaRio.Utils;

namespace WpfAppTest.study
{
    public partial class InviteStudyWindow : Window
    {
        /// <summary>
        /// Set only after a successful fetch; while it is null or empty, the copy and share actions
        /// refuse.
        /// </summary>
        private string studyCode;
        /// <summary>
        /// Built together with studyCode, so a non-empty studyCode means this is set too.
        /// </summary>
        private string shareAddress;

        public InviteStudyWindow()
        {
            InitializeComponent();
            GetStudyInfo();
        }

        /// <summary>
        /// Declared async void so the constructor can start it. The HTTP GET runs inside the
        /// loading overlay, and the result is applied back on the UI thread through the dispatcher.
        /// </summary>
        private async void GetStudyInfo()
        {
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<StudyInfo> data1 = await HttpUtils.BaseGetAsync<StudyInfo>(HttpUrl.GetStudyInfo);

                // Controls may only be touched on the UI thread, so every branch of the result
                // handling runs inside this dispatcher call.
                await Dispatcher.InvokeAsync((System.Action)delegate
                {
                    if (data1 != null)
                    {
                        if (data1.IsSucceed)
                        {
                            StudyInfo data2 = data1.Result;
                            if (data2 != null)
                            {
                                studyCode = data2.StudentCode;
                                // Example: a code ABC gives studyUrl followed by ABC, and that
                                // string is encoded into the QR image.
                                shareAddress = HttpUrl.studyUrl + studyCode;
                                this.igCode.Source = OftenUtils.CreateQRCode(shareAddress);
                                tbCode.Text = "您的学霸卡号：" + data2.StudentCode;
                                tbPoint.Text = data2.Point.ToString();
                                tbNum.Text = data2.ChildCount.ToString();
                            }
                            else
                            {
                                // A success flag with no payload still shows the server message
                                // and leaves both fields null.
                                OftenUtils.ShowToast(data1.Message);
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast(data1.Message);
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("获取失败");
                    }
                });
            });
        }

        /// <summary>
        /// Opens the share dialog modally with the current code, and refuses while the code is
        /// empty.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(studyCode))
            {
                OftenUtils.ShowToast("获取学霸卡号为空");
                return;
            }
            ShareStudyWindow shareStudy = new ShareStudyWindow(studyCode);
            shareStudy.ShowDialog();
        }

        private void ToggleButton_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Copies the full invite link, while Image_MouseLeftButtonDown copies only the bare code.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(studyCode))
            {
                OftenUtils.ShowToast("获取学霸卡号为空");
                return;
            }
            ClipboardUtils.TrySetClipboardText(shareAddress);
            OftenUtils.ShowToast("邀请链接已复制成功");
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(studyCode))
            {
                OftenUtils.ShowToast("获取学霸卡号为空");
                return;
            }
            ClipboardUtils.TrySetClipboardText(studyCode);
            OftenUtils.ShowToast("复制成功");
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            RechargeUserWindow rechargeUserWindow = new RechargeUserWindow();
            rechargeUserWindow.ShowDialog();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            BindUserWindow bindUserWindow = new BindUserWindow();
            bindUserWindow.ShowDialog();
        }
    }
}
