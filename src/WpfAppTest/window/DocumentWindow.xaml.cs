/*
 * Drives a document-translation window: the user picks source and target languages, chooses a file
 * and uploads it, and the window then polls the server for the translation's status until it
 * succeeds or fails. The language pair is read from and saved to a local language record. Each
 * upload, with its later status, price and download link, is kept in a local document record that
 * ChangeState reads back to fill the view. Polling runs on a UI-thread timer that InitView,
 * UpdateFileAsync and CheckState start or stop, and fileId and downloadUrl are the shared state
 * these paths update.
 */
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using QualaRio.Utils;

namespace WpfAppTest.window
{
    /// <summary>
    /// DocumentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentWindow : Window
    {
        /// <summary>
        /// Server id of the document currently shown; set from the last stored record, an upload
        /// result or ChangeState, and used by polling and the refresh icons.
        /// </summary>
        private string fileId;

        /// <summary>
        /// Timer ticks since the last status check; reset to 0 after each check or when polling
        /// stops.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Link copied to the clipboard by the copy button; empty until the server or the stored
        /// record supplies one.
        /// </summary>
        private string downloadUrl;

        private string fromName = "英语";

        private string fromKey = "EN";

        private string toName = "中文";

        private string toKey = "ZH";

        /// <summary>
        /// Created in the constructor before InitView runs, so it exists whenever the later start
        /// and stop calls reach it.
        /// </summary>
        private DispatcherTimer RefreshTimer;
        /// <summary>
        /// InitLan and InitView are async void, so the constructor returns before their database
        /// reads finish, and the combo boxes and record panel are filled shortly after the window
        /// appears.
        /// </summary>
        public DocumentWindow()
        {
            InitializeComponent();
            InitLan();
            InitRefreshTimer();
            // Stops the polling timer on close so no further status checks are scheduled for a
            // closed window.
            this.Closing += WindowClosing;
            InitView();
        }


        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (RefreshTimer != null)
            {
                RefreshTimer.Stop();
            }
        }

        /// <summary>
        /// 刷新定时器
        /// </summary>
        private void InitRefreshTimer()
        {
            // A DispatcherTimer ticks on the UI thread, so the tick handler can touch controls
            // directly.
            RefreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3)
            };
            RefreshTimer.Tick += Refresh_Timer_Tick;
        }

        private void Refresh_Timer_Tick(object sender, EventArgs e)
        {
            // A check runs only on the seventh tick: count goes 1 through 7, and at 7 the check
            // fires and count resets, giving one request about every 21 seconds.
            count++;
            if (count > 6)
            {
                if (!string.IsNullOrEmpty(fileId))
                {
                    CheckState(fileId);
                    count = 0;
                }
                else
                {
                    // With no document id there is nothing to poll, so the timer stops itself.
                    count = 0;
                    if (RefreshTimer != null)
                    {
                        RefreshTimer.Stop();
                    }
                }

            }
        }


        private async void InitLan()
        {

            // Items expose Value as the language key and Name as display text; SelectedValue below
            // is matched against Value.
            souce_lan.ItemsSource = OftenUtils.getDocFromList();
            souce_lan.SelectedValuePath = "Value";
            souce_lan.DisplayMemberPath = "Name";

            target_lan.ItemsSource = OftenUtils.getDocToList();
            target_lan.SelectedValuePath = "Value";
            target_lan.DisplayMemberPath = "Name";

            LanRecordsBean bean = null;
            // The stored language pair is read off the UI thread, keyed by Config.FileType, the
            // same key the upload button saves it under.
            await Task.Run(() =>
            {
                bean = LanRecordsManager.Instance.GetDataById(Config.FileType);
            });

            if (bean != null)
            {
                fromName = bean.FromName;
                fromKey = bean.FromKey;
                toName = bean.ToName;
                toKey = bean.ToKey;
            }
            else
            {
                // Without a saved pair, the defaults from the field initializers are reapplied.
                fromName = "英语";
                fromKey = "EN";
                toName = "中文";
                toKey = "ZH";
            }

            // Setting SelectedValue raises the SelectionChanged handlers, which copy the matching
            // item's Name and Value back into these fields; a key not in the list leaves no
            // selection.
            souce_lan.SelectedValue = fromKey;
            target_lan.SelectedValue = toKey;
        }

        private void souce_lan_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, in which case the previous
            // language is kept.
            var item = (CheckBoxItem)souce_lan.SelectedItem;
            if (item != null)
            {
                fromName = item.Name;
                fromKey = item.Value;
            }

        }

        private void target_lan_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = (CheckBoxItem)target_lan.SelectedItem;
            if (item != null)
            {
                toName = item.Name;
                toKey = item.Value;
            }

        }
        /// <summary>
        /// Shows the most recently stored document on open and resumes polling only if it was still
        /// incomplete when last saved.
        /// </summary>
        private async void InitView()
        {
            DocRecordsBean model = null;
            await Task.Run(() =>
            {
                model = DocRecordsManager.Instance.GetDataByLast();
            });

            if (model != null)
            {
                fileId = model.DocId;
                downloadUrl = model.DownloadUrl;
                ChangeState(fileId);
                if (Config.FILE_INCOMPLETE.Equals(model.Status))
                {
                    if (RefreshTimer != null)
                    {
                        RefreshTimer.Start();
                    }
                }
                else
                {
                    if (RefreshTimer != null)
                    {
                        RefreshTimer.Stop();
                    }
                }
            }

        }


        /// <summary>
        /// 查询文档情况
        /// </summary>
        private async void CheckState(string id)
        {
            // The server looks the document up by the "id" query parameter.
            Dictionary<string, string> dict = new Dictionary<string, string>()
            {
                {"id",id }
            };
            var response = await HttpUtils.BaseGetAsync<DocumentState>(HttpUrl.CheckDocument, dict, true, 30);

            if (response != null)
            {
                if (response.IsSucceed)
                {
                    Dispatcher.Invoke(new Action(async () =>
                    {

                        // Stores the returned link, the price with a unit suffix and the status
                        // into the local record, then rereads it through ChangeState so the view
                        // matches what was saved.
                        downloadUrl = response.Result!.Url;
                        await DocRecordsManager.Instance.UpdateData(fileId, "", "", "", "", downloadUrl, response.Result!.Price.ToString() + "点", response.Result!.Status);
                        ChangeState(fileId);
                        // Success and error are final states, so polling stops; any other status
                        // keeps the timer running for the next check.
                        if (Config.FILE_SUCCESS.Equals(response.Result!.Status) || Config.FILE_ERROR.Equals(response.Result!.Status))
                        {
                            if (RefreshTimer != null)
                            {
                                RefreshTimer.Stop();
                            }
                        }

                    }));

                }
            }
            else
            {
                // Only a null response produces this message; a response that is not IsSucceed
                // leaves the view unchanged.
                OftenUtils.ShowToast("获取失败");
            }

        }

        /// <summary>
        /// Shows the panel for the incomplete, success or error state and hides the rest; any other
        /// key leaves all four visibilities as they were.
        /// </summary>
        private void SetFileState(string key)
        {
            if (Config.FILE_INCOMPLETE.Equals(key))
            {
                gdState1.Visibility = Visibility.Collapsed;
                gdState2.Visibility = Visibility.Visible;
                gdState3.Visibility = Visibility.Collapsed;
                tbState4.Visibility = Visibility.Collapsed;
            }
            else if (Config.FILE_SUCCESS.Equals(key))
            {
                gdState1.Visibility = Visibility.Collapsed;
                gdState2.Visibility = Visibility.Collapsed;
                gdState3.Visibility = Visibility.Visible;
                tbState4.Visibility = Visibility.Collapsed;
            }
            else if (Config.FILE_ERROR.Equals(key))
            {
                gdState1.Visibility = Visibility.Collapsed;
                gdState2.Visibility = Visibility.Collapsed;
                gdState3.Visibility = Visibility.Collapsed;
                tbState4.Visibility = Visibility.Visible;
            }
        }

        private async Task UpdateFileAsync(string filePath, string fileName)
        {
            // Disabled while the upload runs so a second file cannot be sent meanwhile; both
            // response branches below re-enable it.
            brUpload.IsEnabled = false;
            // Language keys go into the query string; for example, fromKey "EN" and toKey "ZH"
            // append "source=EN&to=ZH" to HttpUrl.TranslateDoc.
            string api = HttpUrl.TranslateDoc + "source=" + fromKey + "&to=" + toKey;

            await BaseLoadingWindow.ShowAsync(async () =>
            {

                var string_response = await HttpUtils.BasePostFile<string>(api, filePath, true);

                await Dispatcher.InvokeAsync(async () =>
                {
                    if (string_response != null)
                    {
                        if (string_response.IsSucceed)
                        {
                            // The successful result is the new document's server id, which becomes
                            // the target of all later polling.
                            fileId = string_response.Result;
                            // Writes a record stamped with the local upload time, the language
                            // names and the incomplete status, so InitView can resume polling if
                            // the window is reopened.
                            await DocRecordsManager.Instance.UpdateData(fileId, fileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), fromName, toName, "翻译中", "计算中", Config.FILE_INCOMPLETE);
                            ChangeState(fileId);
                            if (RefreshTimer != null)
                            {
                                RefreshTimer.Start();
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast(string_response.Message);
                        }
                        brUpload.IsEnabled = true;

                    }
                    else
                    {
                        OftenUtils.ShowToast("上传文件失败");
                        brUpload.IsEnabled = true;
                    }

                });
            });

        }

        /// <summary>
        /// Rereads a record by id on a worker thread and copies its fields into the view and into
        /// the shared fileId and downloadUrl; an id with no stored record switches to the empty
        /// panel.
        /// </summary>
        private async void ChangeState(string docId)
        {
            DocRecordsBean model = null;
            await Task.Run(() =>
            {
                model = DocRecordsManager.Instance.GetDataById(docId);
            });

            if (model != null)
            {
                fileId = model.DocId;
                downloadUrl = model.DownloadUrl;
                name.Text = model.FileName;
                time.Text = model.Time;
                lan.Text = model.ToName;
                price.Text = model.Price;
                SetFileState(model.Status);
                gdNoData.Visibility = Visibility.Collapsed;
                brData.Visibility = Visibility.Visible;
            }
            else
            {
                gdNoData.Visibility = Visibility.Visible;
                brData.Visibility = Visibility.Collapsed;
            }
        }
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TutorialWindow shareWindow = new TutorialWindow(0);
            shareWindow.ShowDialog();
        }

        private async void Border_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The chosen language pair is saved before the balance check, so it is remembered even
            // if the upload is refused.
            await LanRecordsManager.Instance.UpdateData(fromName, fromKey, toName, toKey, "", Contants.File, Config.FileType);
            // The balance check with amount 5 must pass; otherwise the file dialog never opens.
            var isMoney = await OftenUtils.IsHaveMoney(5);

            if (!isMoney)
            {
                OftenUtils.ShowToast("余额不足，请充值");
                return;
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Word Documents (*.doc;*.docx)|*.doc;*.docx|" +
                "Excel Worksheets (*.xls;*.xlsx)|*.xls;*.xlsx|" +
                "PowerPoint Presentations (*.ppt;*.pptx)|*.ppt;*.pptx|" +
                "XML Files (*.xml)|*.xml|" +
                "HTML Files (*.html;*.htm)|*.html;*.htm|" +
                "Text Files (*.txt)|*.txt|" +
                "PDF Files (*.pdf)|*.pdf",
                FilterIndex = 1,
                Multiselect = false,
                Title = "选择文档",
                CheckFileExists = true,
                CheckPathExists = true,
                ValidateNames = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    var fileName = openFileDialog.FileName;

                    System.IO.FileInfo info = new System.IO.FileInfo(openFileDialog.FileName);
                    // Limits are chosen by substring match on the name: .txt allows 1 MB
                    // (1,048,576 bytes), .html 5 MB and everything else 10 MB; a file ending in
                    // .htm does not contain ".html" and so gets the 10 MB limit.
                    if (info.Name.Contains(".txt"))
                    {
                        if (info.Length > (1 * 1024 * 1024))
                        {
                            OftenUtils.ShowToast("所选文件大小超过限制");
                            return;
                        }
                    }
                    else if (info.Name.Contains(".html"))
                    {
                        if (info.Length > (5 * 1024 * 1024))
                        {
                            OftenUtils.ShowToast("所选文件大小超过限制");
                            return;
                        }
                    }
                    else
                    {
                        if (info.Length > (10 * 1024 * 1024))
                        {
                            OftenUtils.ShowToast("所选文件大小超过限制");
                            return;
                        }
                    }

                    string Name = info.Name;
                    // The full path is uploaded, while only the bare file name is stored in the
                    // record.
                    await UpdateFileAsync(fileName, Name);
                }
                catch (Exception)
                {
                    // Any exception from reading the file info or from the upload ends here with a
                    // retry message.
                    OftenUtils.ShowToast("上传异常请重新上传");
                }
            }


        }


        /// <summary>
        /// Copies whichever download link the last status check or stored record supplied.
        /// </summary>
        private void Border_MouseLeftButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                ClipboardUtils.TrySetClipboardText(downloadUrl);
                OftenUtils.ShowToast("复制下载地址成功");
            }
            else
            {
                OftenUtils.ShowToast("获取下载地址失败");
            }
        }

        /// <summary>
        /// Both refresh icons trigger an immediate status check, independent of the polling timer
        /// and its counter.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(fileId))
            {
                CheckState(fileId);
            }
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(fileId))
            {
                CheckState(fileId);
            }
        }

        private void Border_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            PointWindow shareWindow = new PointWindow();
            shareWindow.ShowDialog();
        }
    }
}
