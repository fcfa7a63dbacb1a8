/*
 * Runs one live speech translation session: it lists recognized and translated text, shows a
 * running timer and drives per-session billing calls to a server API. The constructor starts token
 * refresh with this window as listener. The first OnTokenSuccess opens billing, which on success
 * starts WAV recording and recognition. Every 9 recorded seconds a charge request is sent and
 * history is saved. Ending, whether by the user or on error, closes billing, stops recording and
 * recognition, saves history, shows an end dialog, publishes a main-view event and closes the
 * window. DeductionNo, CreateTime, TranslationId and isCanCycle carry state between these steps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using FentaLia.Model;
using FentaLia.Utils;
using QualaRio;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Sqlite;
using QualaRio.Utils;
using PRISAVIO.Utils;
using FentaLia.Sqlite;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// SuperWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SuperWindow : Window, TcMicrosoftManager.IOnMicrosoftListener
    {
        private readonly bool isMic;

        private string AudioFilePath = "";
        private string RecordItemId = "";

        private string DeductionNo = "";

        private string CreateTime = "";

        private int FontSize;
        private Brush OriginalBrush;
        private Brush TranslateBrush;

        private bool IsShowOriginal;
        private bool IsShowTranslate;

        private string fromName = "";
        private string toName = "";

        private readonly ObservableCollection<TranslateBean> TranslateBeans =
            new ObservableCollection<TranslateBean>();

        /// <summary>
        /// Id of the row being filled. Partial results overwrite that row until a final result
        /// advances the id.
        /// </summary>
        private int TranslationId = 1;

        private ScrollViewer LvScrollViewer;

        private int elapsedSeconds = 0;

        /// <summary>
        /// Last elapsed second that triggered a charge, so several timer updates in the same second
        /// charge once.
        /// </summary>
        private int? _lastDeductionSecond = null;

        /// <summary>
        /// True only between a successful billing start and the start of stopping; it gates
        /// CycleDeduction.
        /// </summary>
        private bool isCanCycle = false;


        private bool isUserScrolling = false;
        private bool shouldAutoScroll = true;

        /// <summary>
        /// Views, settings and the listener are set up before token refresh starts, so the
        /// manager's callbacks find this window ready. The overlay shown here is hidden by
        /// StartRecognizer or by an error path.
        /// </summary>
        public SuperWindow(bool isMic)
        {
            InitializeComponent();
            this.isMic = isMic;
            InitView();
            InitData();
            InitListener();

            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);

            TcMicrosoftManager.Instance.StartTokenRefresh(1, isMic);
        }

        private void InitView()
        {
            LvData.ItemsSource = TranslateBeans;
            LvData.Loaded += ListView_Loaded_Lv;

            LanRecordBean lanRecordBean = UserUtils.GetLanRecord(1);
            // Falls back to US English and Simplified Chinese when no saved language record
            // exists.
            fromName = (lanRecordBean != null) ? lanRecordBean.FromName : "英语（美国）";
            toName = (lanRecordBean != null) ? lanRecordBean.ToName : "简体中文";

            string micText = isMic ? "麦克风" : "扬声器(耳机)";
            TbDesc.Text = "超精同传（" + micText + "）（" + fromName + "==>" + toName + "）";

            TbVersion.Text = "译妙蛙翻译官：V2.7.7";

        }

        private void InitData()
        {
            FontSize = AppStorage.Instance.Get("FontSize", 16);
            int Otype = AppStorage.Instance.Get("OFontType", 1);
            OriginalBrush = OftenUtlis.FontBrush(Otype);

            int Ttype = AppStorage.Instance.Get("TFontType", 2);
            TranslateBrush = OftenUtlis.FontBrush(Ttype);

            // 1 shows only the original, 2 only the translation, any other value (default 3) both.
            int showType = AppStorage.Instance.Get("ShowType", 3);
            if (showType == 1)
            {
                IsShowOriginal = true;
                IsShowTranslate = false;
            }
            else if (showType == 2)
            {
                IsShowOriginal = false;
                IsShowTranslate = true;
            }
            else
            {
                IsShowOriginal = true;
                IsShowTranslate = true;
            }

            OftenUtlis.SetBoderBg(BrTop);
        }

        private void InitListener()
        {
            TcMicrosoftManager.Instance.SetOnMicrosoftListener(this);

            WavRecordManager.Instance.OnTimeUpdated += async (time) =>
            {
                // 更新UI显示（切换到主线程）
                Dispatcher.Invoke(() =>
                {
                    TbTime.Text = time.ToString(@"hh\:mm\:ss");
                });

                // 扣费逻辑（每9秒一次）
                elapsedSeconds = (int)time.TotalSeconds;
                // Time is truncated to whole seconds. For example, updates at 9.2 s and 9.7 s both
                // give 9: the first charges and saves, and the second is skipped via
                // _lastDeductionSecond. The next charge is at 18.
                if (elapsedSeconds > 0 && elapsedSeconds % 9 == 0)
                {
                    // 避免重复执行
                    if (_lastDeductionSecond == null || _lastDeductionSecond.Value != elapsedSeconds)
                    {
                        _lastDeductionSecond = elapsedSeconds;
                        CycleDeduction();

                        // CycleDeduction is async void, so history is saved once the charge
                        // request is sent, without waiting for its reply.
                        await SaveHistory();
                    }
                }
            };
        }

        protected override void OnClosed(EventArgs e)
        {
            WavRecordManager.Instance.ClearEventHandlers();
            base.OnClosed(e);
        }

        private void ListView_Loaded_Lv(object sender, RoutedEventArgs e)
        {
            LvScrollViewer = FindScrollViewer(LvData);
            if (LvScrollViewer != null)
            {
                LvScrollViewer.ScrollChanged += ListView_ScrollChanged_Lv;
            }
        }

        /// <summary>
        /// The 1-pixel tolerance counts an offset of 499.5 on a ScrollableHeight of 500 as the
        /// bottom. Leaving the bottom turns off auto-scroll and shows the jump button.
        /// </summary>
        private void ListView_ScrollChanged_Lv(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null) return;

            // 检测用户是否正在滚动（垂直方向有变化）
            isUserScrolling = e.VerticalChange != 0;

            // 检查是否已滚动到底部
            bool atBottom = scrollViewer.VerticalOffset >= (scrollViewer.ScrollableHeight - 1);

            // 如果用户手动滚动到底部，恢复自动滚动
            shouldAutoScroll = atBottom;

            // 更新按钮可见性
            BtBottom.Visibility = atBottom ? Visibility.Collapsed : Visibility.Visible;
        }

        private void BtBottom_Click(object sender, RoutedEventArgs e)
        {
            if (LvScrollViewer != null)
            {
                LvScrollViewer?.ScrollToEnd();
                BtBottom.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Depth-first search that returns d itself or its first ScrollViewer descendant, or null.
        /// It needs a built visual tree, so it is called from Loaded.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer) return d as ScrollViewer;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                var result = FindScrollViewer(child);
                if (result != null) return result;
            }
            return null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Type 0 marks a user-confirmed end; StopRecognizer then skips the error dialog.
                EndTipsWindow.ShowInstance(true, "请确定是否要结束这次同传", 0, () =>
                {
                    EndTipsWindow._instance.ShowLoading();
                    StopDeduction(0);
                });
            });
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not pressed; that exception is ignored.
                DragMove();
                this.WindowState = WindowState.Normal;
            }
            catch { }
        }

        #region 微软初始化回调

        /// <summary>
        /// Every token success updates the region label, but only the initial one (isInit) starts
        /// billing.
        /// </summary>
        public void OnTokenSuccess(string area, bool isInit)
        {
            Dispatcher.Invoke(() =>
            {
                TbVersion.Text = "译妙蛙翻译官：V2.7.7（" + area + "）";
            });

            if (isInit)
            {
                //开始扣费，开始微软同传
                StartDeduction();
            }
        }

        #endregion

        #region  微软回调

        public void OnRecognizer(long id, string originalText, string translateText, bool isLast)
        {
            // 更新或添加列表数据
            AddData(originalText, translateText, isLast);
        }

        /// <summary>
        /// Called for each recognizer callback. The row is matched by TranslationId, so partial
        /// results rewrite the same row, and isLast closes it and saves it remotely.
        /// </summary>
        private async void AddData(string OriginalText, string TranslateText, bool isLast)
        {
            var item = TranslateBeans.FirstOrDefault(i => i.Id == TranslationId);
            if (item != null)
            {
                item.OriginalText = OriginalText;
                item.TranslateText = TranslateText;
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    TranslateBeans.Add(new TranslateBean(TranslationId, OriginalText, TranslateText,
                        FontSize, FontSize, OriginalBrush, TranslateBrush, IsShowOriginal, IsShowTranslate));
                });
            }

            //跳转
            Dispatcher.Invoke(() =>
            {
                if (shouldAutoScroll && LvScrollViewer != null && OftenUtlis.IsScrolledToBottom(LvScrollViewer))
                {
                    LvScrollViewer?.ScrollToEnd();
                }
            });

            // Timestamped to the second; it serves as the key of the inserted history item.
            RecordItemId = DateTime.Now.ToString("yyyyMMddHHmmss");

            //保存数据
            if (isLast)
            {
                //id++
                TranslationId++;

                //接口存储
                await HistoryListManager.Instance.InsertData(RecordItemId, CreateTime, OriginalText, TranslateText);
            }
        }

        /// <summary>
        /// Upserts the session record keyed by CreateTime with the duration, for example 27 seconds
        /// as "27s". Failures are logged at level 3 and swallowed, so callers go on.
        /// </summary>
        private async Task SaveHistory()
        {
            string remark = "超精同传" + CreateTime;
            //接口 关闭存储
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime, elapsedSeconds + "s",
                    DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, remark, 1);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("插入历史记录失败", e.ToString(), 3);
            }
        }

        /// <summary>
        /// A key failure at start (1) needs no billing stop, since none has begun. Every other type
        /// goes through CanStopTips, which sends the stop request and picks a message in
        /// StopRecognizer.
        /// </summary>
        public void OnError(int type)
        {
            if (type == 1)
            {
                ShowStopTips(1);
                return;
            }
            //微软报错 停止存储 结束微软同传，关闭弹窗跳转
            CanStopTips(type);
        }

        #endregion

        #region  扣费

        /// <summary>
        /// Status 1 opens billing. DeductionNo starts empty, and a non-empty reply becomes the
        /// number sent by later cycle and stop calls.
        /// </summary>
        private async void StartDeduction()
        {
            var body = new
            {
                customerType = 1,
                status = 1,
                deductionNo = DeductionNo,
                recordId = DeductionNo,
                fromName,
                toName,
            };

            try
            {
                var result = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", body);
                isCanCycle = true;
                if (!string.IsNullOrEmpty(result))
                {
                    DeductionNo = result;
                }

                //开始同传
                StartRecognizer();
            }
            catch (ApiException ex)
            {
                // A failed start stops token refresh and shows type 3 for an insufficient-balance
                // message, or type 4 otherwise.
                TcMicrosoftManager.Instance.DestroyTokenScheduler();

                if (ex.Message.Contains("余额不足"))
                {
                    ShowStopTips(3);
                    return;
                }
                ShowStopTips(4);
            }
        }

        /// <summary>
        /// CreateTime stamps the session. It keys the history record and names the WAV file, and it
        /// is saved once before recording starts, with the elapsed time still 0.
        /// </summary>
        private async void StartRecognizer()
        {
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            AudioFilePath = AppDomain.CurrentDomain.BaseDirectory + $"/audioWav/{CreateTime}_Record.wav";

            await SaveHistory();

            //开启录音
            WavRecordManager.Instance.StartRecording(AudioFilePath, isMic);
            //开启同传
            await TcMicrosoftManager.Instance.StartRecognizer();

            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Hide();
            });
        }


        /// <summary>
        /// Status 2 charges the next cycle under the same DeductionNo; the reply is ignored. A
        /// failure ends the session with type 5 for insufficient balance, or 6 otherwise.
        /// </summary>
        private async void CycleDeduction()
        {
            if (isCanCycle == false)
            {
                return;
            }

            var body = new
            {
                customerType = 1,
                status = 2,
                deductionNo = DeductionNo,
                recordId = DeductionNo,
                fromName,
                toName,
            };

            try
            {
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", body);
            }
            catch (ApiException ex)
            {
                if (ex.Message.Contains("余额不足"))
                {
                    CanStopTips(5);
                    return;
                }
                CanStopTips(6);
            }
        }


        private async void StopDeduction(int type)
        {
            // Cleared before the request, so timer ticks arriving during shutdown do not send
            // further charges.
            isCanCycle = false;
            var body = new
            {
                customerType = 1,
                status = 3,
                deductionNo = DeductionNo,
                recordId = DeductionNo,
                fromName,
                toName,
            };

            try
            {
                // Status 3 closes billing. Recognition is stopped whether this request succeeds or
                // throws ApiException.
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", body);

                //关闭同传
                StopRecognizer(type);
            }
            catch (ApiException)
            {
                //关闭同传
                StopRecognizer(type);
            }
        }

        private async void StopRecognizer(int type)
        {
            //关闭录音
            WavRecordManager.Instance.StopRecording(isMic);
            //关闭同传
            await TcMicrosoftManager.Instance.StopRecognizer(false);

            // Saved after stopping, so the record holds the final elapsed time.
            await SaveHistory();

            if (type == 0)
            {
                //关闭扣费弹窗 关闭同传窗口 跳转
                Dispatcher.Invoke(() =>
                {
                    var instance = EndTipsWindow._instance;
                    if (instance != null)
                    {
                        instance?.HideLoading();
                        ShowMain(3);
                    }
                });
                return;
            }

            //提示框
            string tips = "";
            // edType 1, used only for insufficient balance, sends the window to main view 4; other
            // types go to 3. A type not listed shows an empty tip.
            int edType = 0;
            if (type == 2)
            {
                tips = "扣费时获取密钥失败";
                edType = 0;
            }
            else if (type == 5)
            {
                tips = "扣费时，余额不足，请充值";
                edType = 1;
            }
            else if (type == 6)
            {
                tips = "扣费时请求失败";
                edType = 0;
            }
            else if (type == 7)
            {
                tips = "轮询密钥失败，请稍后再试";
                edType = 0;
            }
            else if (type == 8)
            {
                tips = "连接同传服务器失败，请稍后再试";
                edType = 0;
            }
            //关闭扣费弹窗 关闭同传窗口 提示窗口 跳转
            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Hide();
                EndTipsWindow.ShowInstance(false, tips, edType, () =>
                {
                    EndTipsWindow._instance.Close();
                    if (edType == 1)
                    {
                        ShowMain(4);
                        return;
                    }
                    ShowMain(3);
                });
            });
        }

        /// <summary>
        /// Handles failures before the session runs (types 1, 3 and 4), so no billing stop is sent.
        /// Only type 1 hides the loading overlay here.
        /// </summary>
        private void ShowStopTips(int type)
        {
            string tips = "";
            int edType = 0;
            if (type == 1)
            {
                //开始时获取密钥失败
                tips = "开始时获取密钥失败";
                edType = 0;
            }
            else if (type == 3)
            {
                //开始扣费请求失败时，余额不足
                tips = "余额不足，请充值";
                edType = 1;
            }
            else if (type == 4)
            {
                //开始扣费请求失败
                tips = "开始扣费请求失败";
                edType = 0;
            }
            //关闭窗口弹窗 提示窗口  跳转
            Dispatcher.Invoke(() =>
            {
                if (type == 1)
                {
                    LoadingOverlay.Hide();
                }
                EndTipsWindow.ShowInstance(false, tips, edType, () =>
                {
                    EndTipsWindow._instance.Close();
                    if (edType == 1)
                    {
                        ShowMain(4);
                        return;
                    }
                    ShowMain(3);
                });
            });
        }

        /// <summary>
        /// Shows an ending overlay while billing is closed. StopRecognizer hides it before showing
        /// the end dialog.
        /// </summary>
        private void CanStopTips(int type)
        {
            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Show(LoadingGrid, "结束中...", 40);
            });

            StopDeduction(type);
        }

        #endregion

        /// <summary>
        /// Publishes the target main view, then closes this window, which triggers OnClosed.
        /// </summary>
        private void ShowMain(int mainType = 3)
        {
            SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = mainType });
            Close();
        }

    }
}
