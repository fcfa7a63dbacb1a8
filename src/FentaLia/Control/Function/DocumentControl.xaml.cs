/*
 * Lets the user pick a target language, upload one document for translation, and follow that job's
 * status until it ends. The constructor restores the saved language, builds the polling timer,
 * then shows the newest stored record and resumes polling if that record is still "NotStarted".
 * OpenFile checks the balance and file size and hands off to UpdateFile, which uploads the file,
 * stores a "NotStarted" record and starts the timer. Each tick, or a refresh click, runs
 * CheckState. When the server reports "Succeeded" or "Failed", CheckState updates the stored
 * record, redraws the view from it and stops the timer.
 */
using FentaLia.NetBean;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using SOLVODEX_MEET.Utils;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WpfAppTest.Model;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// DocumentControl.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Job id from the upload or from the restored record; timer ticks do nothing while it is
        /// null or empty.
        /// </summary>
        private string fileId;
        /// <summary>
        /// Defaults used until InitLan loads a saved record or the combo box selection replaces
        /// them.
        /// </summary>
        private string toName = "中文";
        private string toKey = "zh-Hans";
        /// <summary>
        /// Counts ticks that ran with a job id since InitTimer; only InitTimer resets it.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// URL that BtCopy copies; set from a restored record or when a job ends.
        /// </summary>
        private string downloadUrl;
        private DispatcherTimer RefreshTimer;
        public DocumentControl()
        {
            InitializeComponent();
            // InitTimer must run before InitData, because InitData starts RefreshTimer through
            // "?." and would silently skip polling if the timer did not exist yet.
            InitLan();
            InitTimer();
            InitData();
            this.Unloaded += Control_Unloaded;
        }
        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // Without this the dispatcher would keep ticking and calling CheckState after the
            // control is unloaded.
            RefreshTimer?.Stop();
            RefreshTimer = null;
        }

        private void InitLan()
        {
            CbTo.ItemsSource = DataUtils.GetDocToList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";
            // The same number 6 is passed to OftenUtlis.IsCanUse and to LanRecordBean in OpenFile.
            LanRecordBean record = UserUtils.GetLanRecord(6);
            if (record != null)
            {
                toName = record.ToName;
                toKey = record.ToKey;
            }
            // The item is matched by its Value; if no item has this key, nothing is selected and
            // toName and toKey keep their values.
            CbTo.SelectedValue = toKey;
        }

        private async void InitData()
        {
            // Restores the newest stored job so its state is shown again; only a "NotStarted" job
            // resumes polling.
            DocRecordsBean record = DocRecordsManager.Instance.GetDataByLast();
            if (record != null)
            {
                fileId = record.DocId;
                downloadUrl = record.DownloadUrl;
                string status = record.Status;
                SetStateView(record.FileName, record.Time, record.ToName, record.Price, status);
                if ("NotStarted".Equals(status))
                {
                    RefreshTimer?.Start();
                }
            }
            else
            {
                GdData.Visibility = Visibility.Collapsed;
                SpNoData.Visibility = Visibility.Visible;
            }
        }

        private void InitTimer()
        {
            count = 0;
            RefreshTimer?.Stop();
            RefreshTimer = new DispatcherTimer();
            RefreshTimer.Interval = TimeSpan.FromSeconds(5);
            // Ticks come at 5, 10, 15, 20 and 25 seconds; the fifth tick switches to 15 seconds,
            // so the next one comes at 40 seconds and the interval stays at 15.
            RefreshTimer.Tick += (s, e) =>
            {
                if (string.IsNullOrEmpty(fileId)) return;
                count++;
                CheckState();
                if (count == 5)
                {
                    RefreshTimer.Interval = TimeSpan.FromSeconds(15);
                }
            };
        }

        private async void CheckState()
        {
            // Disabled while the request runs so refresh clicks cannot overlap it; both the
            // success path and the ApiException handler enable it again.
            BtRefresh.IsEnabled = false;
            try
            {
                DocumentState state = await NetworkManager.GetAsync<DocumentState>("api/Translation/AzureDocumentStatus", new { id = fileId });
                BtRefresh.IsEnabled = true;
                if (state != null)
                {
                    string status = state.Status;
                    // Only the two final states are stored; any other status leaves the timer
                    // running.
                    if (!string.IsNullOrEmpty(status) && (status.Equals("Succeeded") || status.Equals("Failed")))
                    {
                        downloadUrl = state.Url;
                        // The price gets a "点" suffix, so 12 is stored as "12点"; the empty
                        // arguments and how they are merged are left to UpdateData.
                        await DocRecordsManager.Instance.UpdateData(fileId, "", "", "", "", downloadUrl, state.Price +"点", status);
                        // Runs after the awaited update so the view reads the record as it is now
                        // stored, not the raw server reply.
                        QueryData();
                        RefreshTimer?.Stop();
                    }
                }
            }
            catch (ApiException)
            {
                BtRefresh.IsEnabled = true;
            }
        }

        private async void QueryData()
        {
            if (fileId == null) return;
            DocRecordsBean record = DocRecordsManager.Instance.GetDataById(fileId);
            if (record != null)
            {
                SetStateView(record.FileName, record.Time, record.ToName, record.Price, record.Status);
            }
            else
            {
                GdData.Visibility = Visibility.Collapsed;
                SpNoData.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only "Failed", "Succeeded" and "NotStarted" change the icon, state text and buttons; any
        /// other status updates the text fields and leaves those as they were.
        /// </summary>
        private void SetStateView(string name, string time, string lan, string price, string status)
        {
            GdData.Visibility = Visibility.Visible;
            SpNoData.Visibility = Visibility.Collapsed;
            TbName.Text = name;
            TbTime.Text = time;
            TbLan.Text = lan;
            TbPrice.Text = price;
            if ("Failed".Equals(status))
            {
                VbLoad.Visibility = Visibility.Collapsed;
                IgState.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_fail.png");
                IgState.Visibility = Visibility.Visible;
                TbState.Text = "文档翻译失败";
                TbState.Foreground = OftenUtlis.ColorToBrush("#EC2727");
                BtRefresh.Visibility = Visibility.Collapsed;
                BtCopy.Visibility = Visibility.Collapsed;
            }
            else if ("Succeeded".Equals(status))
            {
                VbLoad.Visibility = Visibility.Collapsed;
                IgState.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_success.png");
                IgState.Visibility = Visibility.Visible;
                TbState.Text = "文档翻译成功";
                TbState.Foreground = OftenUtlis.ColorToBrush("#63B893");
                BtRefresh.Visibility = Visibility.Collapsed;
                BtCopy.Visibility = Visibility.Visible;
            }
            else if ("NotStarted".Equals(status))
            {
                VbLoad.Visibility = Visibility.Visible;
                IgState.Visibility = Visibility.Collapsed;
                TbState.Text = "文档翻译中";
                TbState.Foreground = OftenUtlis.ColorToBrush("#63B893");
                BtRefresh.Visibility = Visibility.Visible;
                BtCopy.Visibility = Visibility.Collapsed;
            }
        }
        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, so the current language is kept.
            CheckBoxItem item = (CheckBoxItem)CbTo.SelectedItem;
            if (item != null)
            {
                toName = item.Name;
                toKey = item.Value;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFile();
        }
        private void OpenFile()
        {
            // The chosen language is saved before the balance check, so it persists even when the
            // upload is refused.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new LanRecordBean("", "", toName, toKey, "文档翻译", 6), JsonUtil.Settings);
            AppStorage.Instance.Put<string>("LanRecordDocWr", json);
            if (!OftenUtlis.IsCanUse(6))
            {
                OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Word Documents (*.doc;*.docx)|*.doc;*.docx|Excel Worksheets (*.xls;*.xlsx)|*.xls;*.xlsx|PowerPoint Presentations (*.ppt;*.pptx)|*.ppt;*.pptx|XML Files (*.xml)|*.xml|HTML Files (*.html;*.htm)|*.html;*.htm|Text Files (*.txt)|*.txt|PDF Files (*.pdf)|*.pdf",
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
                string filePath = openFileDialog.FileName;
                FileInfo fileInfo = new FileInfo(filePath);
                long fileSizeBytes = fileInfo.Length;
                // The limit is 40 × 1024 × 1024 = 41,943,040 bytes; a file of exactly that size
                // passes. The L suffix makes the product a long.
                if (fileSizeBytes > 40L * 1024 * 1024)
                {
                    OftenUtlis.ShowTips("所选文件大小超过限制", 0, "");
                    return;
                }
                string fileName = fileInfo.Name;
                UpdateFile(filePath, fileName);
            }
        }

        private async void UpdateFile(string filePath, string fileName)
        {
            LoadingOverlay.Show(this.LoadingGrid, "上传中...", 40);
            // toKey is read at upload time, so the current choice is sent, for example
            // "target=zh-Hans".
            string url = "api/Translation/AzureDocumentUpload?target=" + toKey;
            try
            {
                // The returned string is the job id that CheckState later sends as "id".
                string templateId = await NetworkManager.UploadFileAsync<string>(url, filePath, "file", null);
                LoadingOverlay.Hide();
                if (!string.IsNullOrEmpty(templateId))
                {
                    // Replacing fileId moves polling to the new job; the earlier job's record
                    // stays in the store.
                    fileId = templateId;
                    string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string price = "计算中";
                    // Saves a placeholder price ("计算中") that CheckState overwrites when the job
                    // ends.
                    await DocRecordsManager.Instance.UpdateData(fileId, fileName, time, "", toName, "翻译中", price, "NotStarted");
                    SetStateView(fileName, time, toName, price, "NotStarted");
                    // Starting a timer that is already running leaves it running at its current
                    // interval.
                    RefreshTimer?.Start();
                }
                else
                {
                    OftenUtlis.ShowTips("文档上传失败，请稍候再试！", 0, "");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message, 0, "");
            }
        }

        private void BtCopy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Empty until a job ends with a URL or a restored record supplies one.
            if (string.IsNullOrEmpty(downloadUrl))
            {
                OftenUtlis.ShowTips("复制失败", 0, "");
                return;
            }
            OftenUtlis.CopyText(downloadUrl);
        }

        private void BtRefresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A manual check does the same work as a tick but does not add to count, so the
            // interval is not changed.
            CheckState();
        }
    }
}
