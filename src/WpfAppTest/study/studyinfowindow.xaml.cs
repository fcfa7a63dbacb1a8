/*
 * Hub window for study features. It holds a study code and opens dialogs that show it, share it,
 * bind users or list recharge users. The constructor keeps the code it is given and fetches one
 * from the server only when that code is null or empty. The fetch runs under the loading overlay
 * and stores StudentCode on the UI thread; failures only show a toast.
 */
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.study
{
    public partial class StudyInfoWindow : Window
    {
        private string studyCode;
        public StudyInfoWindow(string studyCode)
        {
            InitializeComponent();
            this.studyCode = studyCode;
            // A non-empty argument skips the request entirely, so the window uses the caller's
            // code as given.
            if (string.IsNullOrEmpty(studyCode))
            {
                GetStudyInfo();
            }
        }

        /// <summary>
        /// Unlike InviteStudyWindow, a successful reply only updates studyCode and fills no
        /// controls.
        /// </summary>
        private async void GetStudyInfo()
        {
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<StudyInfo> data1 = await HttpUtils.BaseGetAsync<StudyInfo>(HttpUrl.GetStudyInfo);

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
                            }
                            else
                            {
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
        /// Passes whatever studyCode holds at click time. Before the fetch completes, or after it
        /// fails, that is the constructor's value, which may be null or empty.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowStudyCodeWindow shareStudy = new ShowStudyCodeWindow(studyCode);
            shareStudy.ShowDialog();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            BindUserWindow bindUserWindow = new BindUserWindow();
            bindUserWindow.ShowDialog();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            RechargeUserWindow rechargeUserWindow = new RechargeUserWindow();
            rechargeUserWindow.ShowDialog();
        }

        /// <summary>
        /// ShareStudyWindow builds its link and QR image from this code once, in its constructor.
        /// </summary>
        private void Border_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            ShareStudyWindow share = new ShareStudyWindow(studyCode);
            share.ShowDialog();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
