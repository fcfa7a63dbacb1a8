/*
 * Lets the user pick a local image of at most 5 MB, choose source and target languages, and upload
 * the image for translation. On success it copies the image into a local folder and opens a result
 * dialog. The language pair is kept in four string fields: InitLan fills them from a stored
 * record, or from auto/zh defaults, and the two combo-box handlers update them. The upload handler
 * checks the balance, requires a file already chosen through OpenFile, saves the current pair and
 * then starts updateImage. updateImage checks the balance again, disables the upload control,
 * posts the file inside a loading window and handles the response on the UI thread.
 */
using Microsoft.Win32;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using System.Windows.Shell;
using System.Windows.Controls.Primitives;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest;
using System.IO;


namespace WpfAppTest
{
    /// <summary>
    /// ImageTranslateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageTranslateWindow : Window
    {
        /// <summary>
        /// The names end up in the result window's "from=&gt;to" label, and the keys go into the
        /// request query string.
        /// </summary>
        string fromName = "自动检测";
        string fromKey = "auto";

        string toName = "中文";
        string toKey = "zh";

        /// <summary>
        /// Stays empty until OpenFile accepts a file, and the upload handler refuses to proceed
        /// while it is empty.
        /// </summary>
        string filePath = "";
        public ImageTranslateWindow()
        {
            InitializeComponent();
            InitLan();
        }

        /// <summary>
        /// This is async void and is called from the constructor without await, so the window can
        /// appear before the stored pair is applied, and the caller cannot observe its exceptions.
        /// </summary>
        private async void InitLan()
        {
            souce_lan.ItemsSource = OftenUtils.getImageTranslate(true);
            souce_lan.SelectedValuePath = "Value";
            souce_lan.DisplayMemberPath = "Name";

            
            target_lan.ItemsSource = OftenUtils.getImageTranslate(false);
            target_lan.SelectedValuePath = "Value";
            target_lan.DisplayMemberPath = "Name";

            LanRecordsBean lanRecordsBean = null;
            // The database lookup runs on a worker thread, and the field assignments after the
            // await resume on the UI thread.
            await Task.Run(() =>
            {
                lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.PictureType);
            });
            if (lanRecordsBean != null)
            {
                fromName = lanRecordsBean.FromName;
                fromKey = lanRecordsBean.FromKey;
                toName = lanRecordsBean.ToName;
                toKey = lanRecordsBean.ToKey;
            }
            else
            {
                fromName = "自动检测";
                fromKey = "auto";
                toName = "中文";
                toKey = "zh";
            }

            // Setting SelectedValue raises the SelectionChanged handlers, which copy the matching
            // item's Name and Value back into the fields. If no item has that key, the selection
            // is null and the handlers leave the fields as they are.
            souce_lan.SelectedValue = fromKey;
            target_lan.SelectedValue = toKey;
        }

        private void souce_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast assumes every entry in the item source is a CheckBoxItem. A null selection
            // keeps the previous name and key.
            CheckBoxItem check = (CheckBoxItem)souce_lan.SelectedItem;
            if (check != null)
            {
                fromName = check.Name;
                fromKey = check.Value;
            }
        }

        private void target_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem check = (CheckBoxItem)target_lan.SelectedItem;
            if(check != null)
            {
                toName = check.Name;
                toKey = check.Value;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 按住鼠标左键拖动窗口
                this.DragMove();
            }
            catch { }
        }

        private void OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.jpg; *.jpeg; *.png) | *.jpg; *.jpeg; *.png";
            openFileDialog.Title = "选择图片文件";
            if (openFileDialog.ShowDialog() == true)
            {
                string selectedPath = openFileDialog.FileName;
                FileInfo file = new FileInfo(selectedPath);
                // The limit is 5 * 1024 * 1024 = 5,242,880 bytes, and a file of exactly that size
                // is accepted. A larger file leaves the earlier filePath and preview untouched.
                if (file.Length <= 5 * 1024 * 1024)
                {
                    filePath = selectedPath;
                    Uri uri = new Uri(filePath);
                    BitmapImage bitmapImage = new BitmapImage(uri);
                    igUpdateImage.Source = bitmapImage;
                }
                else
                {
                    OftenUtils.ShowToast("所选文件大小超过5MB限制");
                }
            }
        }

        private async void updateImage()
        {
            // The balance is checked again here even though the click handler already checked it.
            if (!await OftenUtils.IsHaveMoney(6))
            {
                OftenUtils.ShowToast("余额不足，请充值");
            }
            else
            {
                // Disabled to block repeated uploads while a request is in flight. Both the null
                // and non-null branches below re-enable it.
                brUpload.IsEnabled = false;
                // For example, fromKey "auto" and toKey "zh" append
                // "from=auto&to=zh&paste=1&type=5" to the base URL.
                string api = HttpUrl.TranslateImage + "from=" + this.fromKey + "&to=" + this.toKey + "&paste=1&type=5";
                await BaseLoadingWindow.ShowAsync(async () =>
                {
                    BaseResponse<ScreenTranslateBean> responItem = await HttpUtils.BasePostFile<ScreenTranslateBean>(api, filePath, true);
                    BaseResponse<ScreenTranslateBean> result = responItem;
                    // The response is handled on the UI thread because it touches brUpload and
                    // opens windows.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        if (result != null)
                        {
                            if (result.IsSucceed)
                            {
                                ScreenTranslateBean screenTranslate = result.Result;
                                if (screenTranslate != null && screenTranslate.Data != null)
                                {
                                    // Only the file name is kept, so a later image with the same
                                    // name overwrites the earlier copy, since the copy passes
                                    // overwrite true.
                                    FileInfo file = new FileInfo(filePath);
                                    string petPath = file.Name;
                                    string path = Config.ImageFilePath + petPath;
                                    try
                                    {
                                        System.IO.File.Copy(filePath, path, true);

                                        string fromAndTo = fromName + "=>" + toName;
                                        // The result window receives the copied path rather than
                                        // the original one.
                                        ImageTranslateResultWindow resultWindow = new ImageTranslateResultWindow(screenTranslate.Data.PasteImg, screenTranslate.Data.SumSrc, screenTranslate.Data.SumDst, path, fromAndTo, true);
                                        // ShowDialog blocks this callback until the result window
                                        // closes, so brUpload is re-enabled only afterwards.
                                        resultWindow.ShowDialog();
                                    }
                                    catch (IOException ex)
                                    {
                                        // Only IOException is caught here. It is logged and
                                        // reported to the user, and the control is still
                                        // re-enabled below.
                                        OftenUtils.InsertLog("图片翻译复制图片出错", ex.ToString());
                                        OftenUtils.ShowToast("上传图片失败");
                                    }
                                }
                            }
                            else
                            {
                                OftenUtils.ShowToast(result.Message);
                            }
                            brUpload.IsEnabled = true;
                        }
                        else
                        {
                            OftenUtils.ShowToast("上传图片失败");
                            brUpload.IsEnabled = true;
                        }
                    });
                });
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HistoryImageTranslateWindow historyImageTranslateWindow = new HistoryImageTranslateWindow();
            historyImageTranslateWindow.ShowDialog();
        }

        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (await OftenUtils.IsHaveMoney(6))
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // Saves the pair under Config.PictureType before the upload, so the next
                    // InitLan restores it even if the upload fails. updateImage is async void and
                    // is not awaited, so this handler returns as soon as the upload starts.
                    await LanRecordsManager.Instance.UpdateData(fromName, fromKey, toName, toKey, "", Contants.Picture, Config.PictureType);
                    updateImage();
                }
                else
                {
                    OftenUtils.ShowToast("请先选择图片再上传");
                }
            }
            else
            {
                OftenUtils.ShowToast("余额不足，请先充值");
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            //图片文件
            OpenFile();
        }
    }
}
