/*
 * Window that shares a given study code as text, as a link and as a QR image, together with a head
 * picture taken from UserManager's data. The constructor derives shareAddress the same way
 * InviteStudyWindow does, then starts SetHead without awaiting it. The copy handlers put either
 * the link or the bare code on the clipboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using QualaRio.Utils;

namespace WpfAppTest.study
{
    public partial class ShareStudyWindow : Window
    {
        private string studyCode;
        private string shareAddress;

        public ShareStudyWindow(string studyCode)
        {
            InitializeComponent();
            this.studyCode = studyCode;
            code.Text = studyCode;
            shareAddress = HttpUrl.studyUrl + studyCode;
            igCode.Source = OftenUtils.CreateQRCode(shareAddress);
            SetHead();
        }

        /// <summary>
        /// Loads the user data on a worker thread via Task.Run, then resumes on the UI thread to
        /// set igHead. A null user or an empty Head falls back to icon_mw.png under the application
        /// base directory.
        /// </summary>
        private async void SetHead()
        {
            UserBean userBean = null;
            await Task.Run(() =>
            {
                // The lambda writes the captured local, which is read only after the await
                // completes.
                userBean = UserManager.Instance.GetBasicData();
            });
            if (userBean != null)
            {
                string headImg = userBean.Head;
                if (string.IsNullOrEmpty(headImg))
                {
                    igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
                }
                else
                {
                    igHead.Source = OftenUtils.GetImgBitmap(headImg);
                }
            }
            else
            {
                igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClipboardUtils.TrySetClipboardText(shareAddress);
            OftenUtils.ShowToast("链接已复制成功");
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            ClipboardUtils.TrySetClipboardText(studyCode);
            OftenUtils.ShowToast("学霸卡号复制成功");
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
