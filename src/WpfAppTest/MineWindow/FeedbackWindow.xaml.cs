/*
 * Collects a feedback text, a contact string and an optional image, checks them, and posts them to
 * the feedback endpoint. OpenFile keeps the chosen image only as a path in filePath and shows a
 * preview in igShow, and updateIg then branches on that path. With an image, the file is uploaded
 * first and the URL the upload returns goes into the feedback JSON. Without one, the JSON carries
 * an empty imageUrl. Both branches run inside BaseLoadingWindow.ShowAsync, handle the response
 * through the window's Dispatcher, and close the window on success.
 */
using Microsoft.Win32;
using System.IO;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// FeedbackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FeedbackWindow : Window
    {
        /// <summary>
        /// Path of the image picked in OpenFile; empty means no image, which sends updateIg down
        /// the branch that skips the upload. It is set only when a file passes the size check.
        /// </summary>
        private string filePath = "";

        public FeedbackWindow()
        {
            InitializeComponent();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.jpg; *.jpeg; *.png) | *.jpg; *.jpeg; *.png";
            openFileDialog.Title = "选择图片文件";

            if (openFileDialog.ShowDialog() == true)
            {
                // 获取所选文件的路径
                string selectedPath = openFileDialog.FileName;

                FileInfo fileInfo = new FileInfo(selectedPath);
                // 2097152 bytes is 2 × 1024 × 1024, the 2MB limit named in the toast; a file of
                // exactly that size is still accepted. A rejected file leaves any earlier filePath
                // and preview in place.
                if (fileInfo.Length <= 2097152)
                {
                    filePath = selectedPath;
                    // 创建一个位图图像对象
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filePath));
                    // 设置 Image 控件的源图像
                    igShow.Source = bitmapImage;
                }
                else
                {
                    OftenUtils.ShowToast("所选文件大小超过2MB限制");
                }
            }
        }

        /// <summary>
        /// Checks run in the order empty content, empty contact, content over 200 characters, so a
        /// 201-character text with an empty contact reports the contact first.
        /// </summary>
        private async void updateIg()
        {
            string contentS= content.Text.ToString();
            string mobile = phone.Text.ToString();
            if (string.IsNullOrEmpty(contentS))
            {
                OftenUtils.ShowToast("反馈内容不能为空");
                return;
            }
            if (string.IsNullOrEmpty(mobile))
            {
                OftenUtils.ShowToast("联系方式不能为空");
                return;
            }
            if (contentS.Length > 200)
            {
                OftenUtils.ShowToast("反馈内容最大长度为200");
                return;
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                await BaseLoadingWindow.ShowAsync(async () =>
                {
                var result = await HttpUtils.BasePostFile<string>(HttpUrl.UploadFile, this.filePath, false);
                // InvokeAsync with an async lambda yields an operation whose result is the inner
                // Task; the first await gets that Task and the second waits for the feedback POST
                // inside it, so the lambda given to ShowAsync finishes only after submission ends.
                await await this.Dispatcher.InvokeAsync(async () =>
                {
                    // A null result counts as an upload failure, and an unsuccessful one shows the
                    // server message; brSubmit has not been disabled on this branch yet, so these
                    // paths leave it as it was.
                    if (result != null)
                    {
                            if (result.IsSucceed)
                            {
                                string imageUrl = result.Result;
                                if (!string.IsNullOrEmpty(imageUrl))
                                {
                                    var jsonObj = new JsonObject {
                            {"content", contentS},
                            {"mobile",mobile },
                            {"imageUrl",imageUrl }
                        };
                                    var json = jsonObj.ToString();
                                    // The button is disabled only around the feedback POST here,
                                    // and each failure branch below enables it again.
                                    brSubmit.IsEnabled = false;
                                    var baseResp = await HttpUtils.BasePost<Object>(json, HttpUrl.Feedback, false);
                                    if (baseResp != null)
                                    {
                                        if (baseResp.IsSucceed)
                                        {
                                            OftenUtils.ShowToast("提交反馈成功");
                                            this.Close();
                                        }
                                        else
                                        {
                                            OftenUtils.ShowToast(baseResp.Message);
                                            brSubmit.IsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        OftenUtils.ShowToast("提交失败");
                                        brSubmit.IsEnabled = true;
                                    }
                                }
                                else
                                {
                                    OftenUtils.ShowToast("提交反馈失败");
                                }
                            }
                            else
                            {
                                OftenUtils.ShowToast(result.Message);
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast("上传图片失败");
                        }
                    });
                });

            }
            else
            {
                var jsonObj = new JsonObject {
                            {"content", contentS},
                            {"mobile",mobile },
                            {"imageUrl","" }
                        };
                var json = jsonObj.ToString();
                // On this branch the button is disabled before the loading window opens. Only a
                // successful response closes the window, and both failure branches enable the
                // button again.
                brSubmit.IsEnabled = false;
                await BaseLoadingWindow.ShowAsync(async () =>
                {
                var baseResp = await HttpUtils.BasePost<Object>(json, HttpUrl.Feedback, false);
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (baseResp != null)
                    {
                            if (baseResp.IsSucceed)
                            {
                                OftenUtils.ShowToast("提交反馈成功");
                                this.Close();
                            }
                            else
                            {
                                OftenUtils.ShowToast(baseResp.Message);
                                brSubmit.IsEnabled = true;
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast("提交失败");
                            brSubmit.IsEnabled = true;
                        }
                    });
                });
            }

        }

        /// <summary>
        /// The submit border's click handler; updateIg is async void, so this returns while the
        /// network work is still running.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            updateIg();
        }

        private void igUpdateImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFile();
        }
    }
}
