/*
 * Runs a speech-recognition window with per-session billing. Start saves the chosen source
 * language, checks the balance and asks TcMicrosoftManager for a token. When the token arrives in
 * OnTokenSuccess, a billing session is opened (Step 1), then recording and recognition start.
 * Recognized text comes back through OnRecognizer into an observable list bound to LvData. Each
 * time-update event that lands on a multiple of 9 seconds triggers a billing call (Step 2) and a
 * history save. Failures and the Stop button go through CanStopTips or ShowStopTips, which end
 * billing (Step 3), stop recording and show a tip. While a sharing room is connected, each result
 * is also sent over its connection.
 */
using FentaLia.Model;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using NAudio.Wave;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SOLVODEX_MEET.Utils;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Sqlite;
using QualaRio.Utils;
using QualaRio.WindowXaml;
using WpfAppTest.Model;
using FentaLia.Sqlite;
using WpfAppTest.Contant;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// OVoiceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OVoiceWindow : Window, TcMicrosoftManager.IOnMicrosoftListener
    {
        /// <summary>
        /// Set once in the constructor. It picks microphone or speaker capture for recording and
        /// token refresh, and sets the header text.
        /// </summary>
        private readonly bool isMic;
        /// <summary>
        /// Billing number returned by the Step 1 call and sent with every Step 2 and Step 3 call.
        /// If the server returns an empty string, it keeps its previous value.
        /// </summary>
        private string DeductionNo = "";
        private string AudioFilePath;
        /// <summary>
        /// New millisecond timestamp for each final sentence written to the history list.
        /// </summary>
        private string RecordItemId;
        /// <summary>
        /// Session key at seconds resolution, set in StartRecognizer. It keys the history row,
        /// names the audio file and tags each inserted sentence. It stays empty until the first
        /// start.
        /// </summary>
        private string CreateTime = "";
        private readonly ObservableCollection<TranslateBean> TranslateBeans = new ObservableCollection<TranslateBean>();
        /// <summary>
        /// Id of the sentence now being built. Every partial result before a final one updates the
        /// same row, and each final result increments it. It is not reset when the list is cleared
        /// for a new session.
        /// </summary>
        private int TranslationId = 1;
        private int FontSize;
        private Brush OriginalBrush;
        private Brush TranslateBrush;
        /// <summary>
        /// Read by RequestAutoScroll and updated on each scroll change of the list's ScrollViewer.
        /// </summary>
        private bool shouldAutoScroll = true;
        private ScrollViewer LvScrollViewer;
        private int elapsedSeconds;
        /// <summary>
        /// Last second that triggered billing, so a repeated time event within the same second does
        /// not bill twice.
        /// </summary>
        private int? _lastDeductionSecond = null;
        /// <summary>
        /// True only between a successful Step 1 billing call and StopDeduction, so periodic
        /// billing cannot run outside a session.
        /// </summary>
        private bool isCanCycle = false;
        private bool isUserScrolling = false;
        /// <summary>
        /// Lets one AddData call run at a time, so buffer merging and the TranslationId increment
        /// from overlapping recognizer callbacks cannot interleave.
        /// </summary>
        private readonly SemaphoreSlim _addDataLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Longest original and translated text seen so far, keyed by sentence id.
        /// </summary>
        private readonly Dictionary<long, (string OriginalText, string TranslateText)> _buffer = new Dictionary<long, (string OriginalText, string TranslateText)>();
        /// <summary>
        /// Second guard so a sentence id is never added as a row twice.
        /// </summary>
        private readonly HashSet<long> _addedIds = new HashSet<long>();
        /// <summary>
        /// Set while a delayed scroll is queued, so further requests return early.
        /// </summary>
        private bool _scrollPending;
        /// <summary>
        /// Holds the share link while a room is connected; it is empty otherwise.
        /// </summary>
        private string shareCodeUrl;
        private string fromName = "英语（美国）";
        private string fromKey = "en-US";
        /// <summary>
        /// The order matters: InitView binds the list and the language box, InitData loads fonts
        /// and brushes, and InitListener then registers this window for recognizer and timer
        /// callbacks.
        /// </summary>
        public OVoiceWindow(bool isMic)
        {
            InitializeComponent();
            this.isMic = isMic;
            InitView();
            InitData();
            InitListener();
        }

        private void InitView()
        {
            // The list is bound before any data arrives, so AddData only has to change
            // TranslateBeans.
            LvData.ItemsSource = TranslateBeans;
            // 订阅 ListView 的加载完成事件，用于获取内部的 ScrollViewer
            LvData.Loaded += ListView_Loaded_Lv;
            string modeText = isMic ? "麦克风" : "扬声器(耳机)";
            TbDesc.Text = "语音识别（" + modeText + "）";
            // Mode number 4 is used throughout this window: here, in IsCanUse, StartTokenRefresh,
            // the billing Type and the history UpdateData.
            string BaseUrlName = AppStorage.Instance.Get<string>("BaseUrlName", "");
            TbVersion.Text = "译妙蛙翻译官：V2.7.7 " + BaseUrlName;
            var from = UserUtils.GetLanRecord(4);
            // 绑定源语言列表
            CbFrom.ItemsSource = DataUtils.GetSuperFromList();
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";
            // Falls back to en-US when no language record is stored. Setting SelectedValue selects
            // the item whose Value equals fromKey.
            if (from != null)
            {
                fromKey = from.FromKey;
            }
            else
            {
                fromKey = "en-US";
            }
            CbFrom.SelectedValue = fromKey;
        }

        private void InitData()
        {
            // Defaults are font size 16, original font type 1 and translation font type 2. The
            // brushes are reused for every new row.
            FontSize = AppStorage.Instance.Get<int>("FontSize", 16);
            int OriginalFontType = AppStorage.Instance.Get<int>("OFontType", 1);
            OriginalBrush = OftenUtlis.FontBrush(OriginalFontType);
            int TranslateTontType = AppStorage.Instance.Get<int>("TFontType", 2);
            TranslateBrush = OftenUtlis.FontBrush(TranslateTontType);
            OftenUtlis.SetBoderBg(BrTop);

        }

        private void InitListener()
        {
            TcMicrosoftManager.Instance.SetOnMicrosoftListener(this);
            // The handler receives a TimeSpan. It updates the clock and bills every 9th second.
            // For example, at 00:00:18, elapsedSeconds is 18 and 18 % 9 == 0. If the last billed
            // second was 9, it runs CycleDeduction and saves history; a second event at 18 is
            // skipped.
            WavRecordManager.Instance.OnTimeUpdated += async (time) =>
            {
                // Invoke moves the text update onto the UI thread, whichever thread raises the
                // event.
                this.Dispatcher.Invoke(() =>
                {
                    TbTime.Text = time.ToString(@"hh\:mm\:ss");
                });
                elapsedSeconds = (int)time.TotalSeconds;
                if (elapsedSeconds > 0 && (elapsedSeconds % 9) == 0)
                {
                    if (!_lastDeductionSecond.HasValue || _lastDeductionSecond.Value != elapsedSeconds)
                    {
                        _lastDeductionSecond = elapsedSeconds;
                        CycleDeduction();
                        await SaveHistory();  //保存历史记录
                    }
                }
            };
        }

        /// <summary>
        /// The ScrollViewer exists only after the ListView template is applied, which is why the
        /// search waits for Loaded.
        /// </summary>
        private void ListView_Loaded_Lv(object sender, RoutedEventArgs e)
        {
            // ListView 布局完成后，找到内部的 ScrollViewer
            LvScrollViewer = FindScrollViewer(LvData);
            if (LvScrollViewer != null)
            {
                // 监听滚动条滚动事件
                LvScrollViewer.ScrollChanged += ListView_ScrollChanged_Lv;
            }

        }

        // ScrollChanged 事件处理方法，用于监听滚动条的滚动
        private void ListView_ScrollChanged_Lv(object sender, ScrollChangedEventArgs e)
        {
            var sv = e.OriginalSource as ScrollViewer;
            if (sv == null) return;
            // 判断用户是否在滚动中（VerticalChange != 0）
            isUserScrolling = e.VerticalChange != 0;
            // 计算底部是否在可视区域内
            bool isBottomVisible = sv.VerticalOffset >= sv.ScrollableHeight - 1;
            // 更新是否自动滚动
            shouldAutoScroll = isBottomVisible && !isUserScrolling;

            // 显示或隐藏按钮
            BtBottom.Visibility = isBottomVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Jumps to the newest row and hides the jump button until the user scrolls away again.
        /// </summary>
        private void BtBottom_Click(object sender, RoutedEventArgs e)
        {
            if (LvScrollViewer != null)
            {
                LvScrollViewer?.ScrollToEnd();
                BtBottom.Visibility = Visibility.Collapsed;
            }
        }



        /// <summary>
        /// Depth-first search of the visual tree, including d itself. It returns the first
        /// ScrollViewer found, or null if there is none.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer sv) return sv;

            int childrenCount = VisualTreeHelper.GetChildrenCount(d);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                var result = FindScrollViewer(child);
                if (result != null) return result;
            }

            return null;
        }

        /// <summary>
        /// 源语言选择改变事件
        /// </summary>
        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only LanSuperBean items update the language. Any other selection leaves fromName and
            // fromKey unchanged.
            if (CbFrom.SelectedItem is LanSuperBean source)
            {
                fromName = source.Name;
                fromKey = source.Value;
            }
        }

        private void BtStart_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored under LanRecordVoice before the balance check, so it is saved
            // even when starting is refused.
            var a = JsonConvert.SerializeObject(new LanRecordBean(fromName, fromKey, "", "", "语音识别", 4), JsonUtil.Settings);
            AppStorage.Instance.Put<string>("LanRecordVoice", a);
            // When the balance is insufficient, the tip's callback closes the tip and opens the
            // recharge window, and nothing else starts.
            if (!OftenUtlis.IsCanUse(4))
            {
                EndTipsWindow.ShowInstance(false, "余额不足，请充值", 1, () =>
                {
                    EndTipsWindow._instance.Close();
                    GoodsWindow.ShowWindow();
                });
                return;
            }
            // Controls stay disabled and the overlay stays up until OnTokenSuccess or OnError
            // continues the flow.
            SetViewEnabled(false);
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            TcMicrosoftManager.Instance.StartTokenRefresh(4, isMic);
        }

        private void BtStop_Click(object sender, RoutedEventArgs e)
        {
            // Normal stop path: type 0 shows the overlay, ends billing and then restores the
            // buttons without a tip.
            CanStopTips(0);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops recognition directly with type 0, removes WavRecordManager handlers so the timer
        /// lambda no longer runs, hides the share code and tears down sharing. It then publishes
        /// EventMain type 3. base.OnClosed runs only after the awaited teardown.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            StopRecognizer(0);
            WavRecordManager.Instance.ClearEventHandlers();
            ShareCodeWindow.HideWindow();
            await SubtitleSharingManager.Instance.DestroyConnectionAsync();
            SimpleEventBus.Publish<EventMain>(new EventMain { IsSend = true, MainType = 3 });
            base.OnClosed(e);
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not pressed; the empty catch ignores that.
            try
            {
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch { }

        }

        /// <summary>
        /// Every token success updates the region in the version text. Only the initial token
        /// (isInit true) starts billing; a refresh does not.
        /// </summary>
        public void OnTokenSuccess(string area, bool isInit)
        {
            Dispatcher.Invoke(() =>
            {
                string BaseUrlName = AppStorage.Instance.Get<string>("BaseUrlName", "");
                TbVersion.Text = "译妙蛙翻译官：V2.7.7（" + area + "） " + BaseUrlName;
            });
            if (isInit)
            {
                StartDeduction();
            }

        }

        /// <summary>
        /// AddData is awaited first, so the row is updated before sharing. BtShareStop being
        /// visible serves as the sharing-active flag and is read on the UI thread.
        /// </summary>
        public async void OnRecognizer(long id, string originalText, string translateText, bool isLast)
        {
            await AddData(originalText, translateText, isLast);
            // 将字幕发送给手机连接方
            Dispatcher.Invoke(() =>
            {
                if (BtShareStop.Visibility == Visibility.Visible)
                {
                    SendShare(originalText, translateText, isLast);
                }
            });
        }

        /// <summary>
        /// Merges partial results so a row never shrinks. For example, with the buffer at ("Hello",
        /// "你好"), a partial ("Hello wor", "你好") keeps both new values, because the check uses
        /// &gt;=. A later shorter partial such as "Hel" is ignored for that field.
        /// </summary>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            await _addDataLock.WaitAsync();

            string recText;
            string transText;

            try
            {
                if (!_buffer.ContainsKey(TranslationId))
                {
                    _buffer[TranslationId] = (string.Empty, string.Empty);
                }
                var current = _buffer[TranslationId];
                recText = current.OriginalText;
                transText = current.TranslateText;

                var newRec = OriginalText.Length >= recText.Length ? OriginalText : recText;
                var newTrans = TranslateText.Length >= transText.Length ? TranslateText : transText;
                _buffer[TranslationId] = (newRec, newTrans);

                // The row update is awaited at Background priority. The lambda reads the
                // TranslationId field when it runs, so the await makes it finish before the
                // increment below.
                await Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var existing = TranslateBeans.FirstOrDefault(i => i.Id == TranslationId);
                    if (existing != null)
                    {
                        existing.OriginalText = newRec;
                        existing.TranslateText = newTrans;
                    }
                    else
                    {
                        // A row is added only for an id never added before, even if it has since
                        // been removed from the visible list.
                        if (!_addedIds.Contains(TranslationId))
                        {
                            TranslateBeans.Add(new TranslateBean(TranslationId, newRec, newTrans, FontSize, FontSize, OriginalBrush, TranslateBrush, true, false));
                            _addedIds.Add(TranslationId);
                        }
                    }
                }));
                RequestAutoScroll();
                // On a final result, the sentence is inserted into the history list with a fresh
                // RecordItemId and the session CreateTime. The id is then advanced so the next
                // partial starts a new row; the old buffer entry stays.
                if (isLast)
                {
                    this.RecordItemId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    //插入表格
                    await HistoryListManager.Instance.InsertData(RecordItemId, CreateTime, newRec, newTrans);
                    TranslationId++;
                }
            }
            finally
            {
                _addDataLock.Release();
            }
        }

        /// <summary>
        /// Scrolls only when auto-scroll is on, the ScrollViewer is known, no scroll is queued and
        /// the view is already at the bottom. ScrollToEnd then runs 50 ms later at Background
        /// priority, and the pending flag is cleared afterwards.
        /// </summary>
        private void RequestAutoScroll()
        {
            if (!shouldAutoScroll || LvScrollViewer == null) return;
            if (_scrollPending) return;
            if (shouldAutoScroll && LvScrollViewer != null && OftenUtlis.IsScrolledToBottom(LvScrollViewer))
            {
                _scrollPending = true;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Func<Task>(async () =>
                {
                    await Task.Delay(50);
                    LvScrollViewer.ScrollToEnd();
                    _scrollPending = false;
                }));
            }
        }

        /// <summary>
        /// Updates the session's history row, keyed by CreateTime. Duration is written as seconds
        /// (27 becomes "27s") with the current time, audio path, name and mode 4. Failures are
        /// logged instead of rethrown, so the timer and stop paths continue.
        /// </summary>
        private async Task SaveHistory()
        {
            string FileName = "语音识别" + CreateTime;
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime, elapsedSeconds.ToString() + "s", DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, FileName, 4);
            }
            catch (Exception ex)
            {
                OftenUtlis.InsertLog("插入历史记录失败", ex.ToString(), 3);
            }
        }

        /// <summary>
        /// Type 1 is a token failure before start, so only a tip is shown. Every other type ends
        /// billing and recognition through CanStopTips. The codes are listed on StopRecognizer.
        /// </summary>
        public void OnError(int type)
        {
            // 获取密钥失败
            if (type == 1)
            {
                ShowStopTips(type);
            }
            else
            {
                CanStopTips(type);
            }
        }

        /// <summary>
        /// 开始扣费
        /// </summary>
        private async void StartDeduction()
        {
            // Step 1 opens the billing session for mode 4 with the chosen source language name.
            var start = new { Type = 4, Step = 1, DeductionNo = "", ToLanguage = "", FromLanguage = fromName, Remark = "" };

            try
            {
                string deductionNo = await NetworkManager.PostAsync<String>("api/Member/BeginTranslateV2", start);
                // Cycling is enabled once the call succeeds, even when the returned number is
                // empty.
                isCanCycle = true;
                if (!string.IsNullOrEmpty(deductionNo))
                {
                    DeductionNo = deductionNo;
                }

                // Recording and recognition start only after billing has been accepted.
                StartRecognizer();
            }
            catch (ApiException e)
            {
                // The token scheduler is stopped first. A message containing 余额不足 maps to tip 3,
                // which offers recharge; any other ApiException maps to tip 4.
                TcMicrosoftManager.Instance.DestroyTokenScheduler();
                if (e.Message.Contains("余额不足"))
                {
                    ShowStopTips(3);
                }
                else
                {
                    ShowStopTips(4);
                }
            }
        }

        /// <summary>
        /// Resets the counter and takes a new CreateTime. It saves the initial history row, starts
        /// recording to the new WAV path, then awaits recognizer start. Only after that does it
        /// clear the old rows and show the Stop button on the UI thread.
        /// </summary>
        private async void StartRecognizer()
        {
            elapsedSeconds = 0;
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // 保存历史记录
            AudioFilePath = AppDomain.CurrentDomain.BaseDirectory + "/audioWav/" + CreateTime + "_Record.wav";
            await SaveHistory();
            // 开始录音
            WavRecordManager.Instance.StartRecording(AudioFilePath, isMic);
            // 开始识别
            await TcMicrosoftManager.Instance.StartRecognizer();
            this.Dispatcher.Invoke(() =>
            {
                TranslateBeans.Clear(); //清空上次的翻译记录
                ShowStop(true);
                LoadingOverlay.Hide();
            });
        }

        /// <summary>
        /// 循环扣费
        /// </summary>
        private async void CycleDeduction()
        {
            if (!isCanCycle)
            {
                return;
            }

            var cycle = new { Type = 4, Step = 2, DeductionNo = DeductionNo, ToLanguage = "", FromLanguage = fromName, Remark = "" };

            try
            {
                await NetworkManager.PostAsync<String>("api/Member/BeginTranslateV2", cycle);
            }
            catch (ApiException e)
            {
                if (e.Message.Contains("余额不足"))
                {
                    CanStopTips(5);
                }
                else if (e.Message.Contains("订单状态异常"))
                {
                    CanStopTips(9);

                }
                else if (e.Message.Contains("扣费失败"))
                {
                    CanStopTips(10);
                }
                else
                {
                    CanStopTips(6);
                }
            }
        }

        /// <summary>
        /// 结束扣费
        /// </summary>
        private async void StopDeduction(int type)
        {
            // Cycling is turned off before the request, so time events during the stop call do not
            // bill again.
            isCanCycle = false;

            // Step 3 closes the billing session. Recognition is stopped whether the call succeeds
            // or throws ApiException.
            var stop = new { Type = 4, Step = 3, DeductionNo = DeductionNo, ToLanguage = "", FromLanguage = fromName, Remark = "" };
            try
            {
                await NetworkManager.PostAsync<String>("api/Member/BeginTranslateV2", stop);
                StopRecognizer(type);
            }
            catch (ApiException)
            {
                StopRecognizer(type);
            }

        }

        /// <summary>
        /// 停止识别
        /// </summary>
        /// <param name="type">0：正常结束，2：扣费时获取密钥失败 5扣费余额不足 6扣费请求失败 7轮询密钥失败 8连接同传服务器失败 9订单状态异常 10扣费失败</param>
        private async void StopRecognizer(int type)
        {
            WavRecordManager.Instance.StopRecording(isMic);
            await TcMicrosoftManager.Instance.StopRecognizer(true);
            await SaveHistory();
            if (type == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    SetViewEnabled(true);
                    ShowStop(false);
                    LoadingOverlay.Hide();
                });
            }
            else
            {
                string tips = "";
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
                else if (type == 9)
                {
                    tips = "订单状态异常";
                    edType = 0;
                }
                else if (type == 10)
                {
                    tips = "扣费失败";
                    edType = 0;
                }
                this.Dispatcher.Invoke(() =>
                {
                    LoadingOverlay.Hide();
                    EndTipsWindow.ShowInstance(false, tips, edType, () =>
                    {
                        EndTipsWindow._instance.Close();
                        StopType(edType == 1);
                    });
                });
            }
        }
        /// <summary>
        /// 显示不能开始的提示, 1获取密钥失败 3余额不足 4开始扣费请求失败
        /// </summary>
        /// <param name="type"></param>
        private void ShowStopTips(int type)
        {
            // edType 1 (balance) makes the tip's callback open the recharge window through
            // StopType.
            string tips = "";
            int edType = 0;
            if (type == 1)
            {
                tips = "开始时获取密钥失败";
                edType = 0;
            }
            else if (type == 3)
            {
                tips = "余额不足，请充值";
                edType = 1;
            }
            else if (type == 4)
            {
                tips = "开始扣费请求失败";
                edType = 0;
            }
            this.Dispatcher.Invoke(() =>
            {
                // This method hides the overlay only for type 1.
                if (type == 1)
                {
                    LoadingOverlay.Hide();
                }
                EndTipsWindow.ShowInstance(false, tips, edType, () =>
                {
                    EndTipsWindow._instance.Close();
                    StopType(edType == 1);
                });
            });
        }

        /// <summary>
        /// 显示结束中并停止扣费
        /// </summary>
        private void CanStopTips(int type)
        {
            // The overlay is shown synchronously. StopDeduction then continues asynchronously, and
            // the overlay is hidden later in StopRecognizer.
            this.Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Show(LoadingGrid, "结束中...", 40);
            });
            StopDeduction(type);
        }

        /// <summary>
        /// Returns the window to the idle state, and opens the recharge window when the ending was
        /// caused by balance.
        /// </summary>
        private void StopType(bool isRecharge)
        {
            SetViewEnabled(true);
            ShowStop(false);
            if (isRecharge)
            {
                GoodsWindow.ShowWindow();
            }
        }

        /// <summary>
        /// 设置界面，true可以编辑，false不可编辑
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetViewEnabled(bool isEnabled)
        {
            // Start and Stop are always enabled in opposite states. The language box, refresh and
            // close follow Start, so none of them can be used while a session runs. Invoke lets
            // callers on any thread use this.
            this.Dispatcher.Invoke(() =>
            {
                BtStart.IsEnabled = isEnabled;
                BtStop.IsEnabled = !isEnabled;
                CbFrom.IsEnabled = isEnabled;
                BtRefresh.IsEnabled = isEnabled;
                BtClose.IsEnabled = isEnabled;
            });
        }

        /// <summary>
        /// 开始和停止按钮显示
        /// </summary>
        /// <param name="isShowStop"></param>
        private void ShowStop(bool isShowStop)
        {
            if (isShowStop)
            {
                BtStart.Visibility = Visibility.Collapsed;
                BtStop.Visibility = Visibility.Visible;
            }
            else
            {
                BtStart.Visibility = Visibility.Visible;
                BtStop.Visibility = Visibility.Collapsed;
            }

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            CustomerWindow.ShowWindow();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // The refresh button is disabled only for the duration of the RefreshUserInfo call.
            BtRefresh.IsEnabled = false;
            UserUtils.RefreshUserInfo();
            BtRefresh.IsEnabled = true;
        }

        private void BtShareStart_Click(object sender, RoutedEventArgs e)
        {
            CreateRoom();
        }

        /// <summary>
        /// Clearing the share state hides BtShareStop, which also stops OnRecognizer from sending
        /// further subtitles.
        /// </summary>
        private async void BtShareStop_Click(object sender, RoutedEventArgs e)
        {
            LoadingOverlay.Show(LoadingShareGrid, "结束中", 40);
            await SubtitleSharingManager.Instance.DestroyConnectionAsync();
            ShowShareStop(false);
            this.Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Hide();
            });
        }

        private void IgCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The QR window opens only while a share link exists.
            if (!string.IsNullOrEmpty(shareCodeUrl))
            {
                ShareCodeWindow.ShowWindow(shareCodeUrl);
            }
        }

        private void ShowShareStop(bool isShowStop)
        {
            if (isShowStop)
            {
                // 连接成功：隐藏“开启”按钮，显示“停止”和二维码
                BtShareStart.Visibility = Visibility.Collapsed;
                BtShareStop.Visibility = Visibility.Visible;
                IgCode.Visibility = Visibility.Visible;
            }
            else
            {
                BtShareStart.Visibility = Visibility.Visible;
                BtShareStop.Visibility = Visibility.Collapsed;
                IgCode.Visibility = Visibility.Collapsed;
                // An empty link means no room is connected; IgCode_MouseLeftButtonDown checks
                // this.
                shareCodeUrl = "";
            }
        }

        /// <summary>
        /// Requests a new room id and connects to it. An ApiException hides the overlay and shows
        /// the error message.
        /// </summary>
        private async void CreateRoom()
        {
            LoadingOverlay.Show(LoadingShareGrid, "", 15);
            try
            {
                string roomId = await ShareNetManager.PostAsync<String>(HttpUrl.CreateRoom, null);

                if (!string.IsNullOrEmpty(roomId))
                {
                    ConnectClient(roomId);
                }
            }
            catch (ApiException e)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips("创建字幕分享失败" + e.Message, 0, "");
            }
        }

        /// <summary>
        /// Builds the share link and WebSocket URL from the room id. The success and failure
        /// handlers are attached before ConnectAsync, so its outcome reaches them. On success, the
        /// QR code is shown and the link is copied to the clipboard.
        /// </summary>
        private async void ConnectClient(string roomId)
        {
            shareCodeUrl = HttpUrl.RoomShareUrl + roomId;
            string WssUrl = HttpUrl.RoomWssURL + roomId;
            // 连接成功，显示二维码并把分享链接写入剪贴板
            SubtitleSharingManager.Instance.ConnectionSuccessA += () =>
            {

                ShowShareStop(true);
                IgCode.Source = OftenUtlis.CreateQRCode(shareCodeUrl);
                ClipboardUtils.TrySetClipboardText(shareCodeUrl);
                LoadingOverlay.Hide();
            };

            // 连接出错，隐藏加载并提示
            SubtitleSharingManager.Instance.ConnectionFailedA += () =>
            {
                LoadingOverlay.Hide();

                OftenUtlis.ShowTips("创建字幕分享失败", 0, "");
            };

            await SubtitleSharingManager.Instance.ConnectAsync(WssUrl);
        }

        /// <summary>
        /// 发送字幕分享
        /// </summary>
        private static void SendShare(string originalText, string translateText, bool isLast)
        {
            // The third argument to GetWssJson is 0, and the type is 1 for a final result and 2
            // for a partial one.
            int type = isLast ? 1 : 2; //1最终结果，2中间结果
            var json = OftenUtlis.GetWssJson(originalText, translateText, 0, type);
            SubtitleSharingManager.Instance.Send(json);
        }

        private void BtShow_Click(object sender, RoutedEventArgs e)
        {
            ShowCzl(true);
        }

        private void BtHide_Click(object sender, RoutedEventArgs e)
        {
            ShowCzl(false);
        }

        /// <summary>
        /// true hides most controls with Hidden, which keeps their layout space, and swaps the
        /// show/hide buttons. false makes them visible again.
        /// </summary>
        private void ShowCzl(bool isShow)
        {
            if (isShow)
            {
                BtShow.Visibility = Visibility.Collapsed;
                BtHide.Visibility = Visibility.Visible;
                SpTime.Visibility = Visibility.Hidden;
                BdLan.Visibility = Visibility.Hidden;
                GdStartStop.Visibility = Visibility.Hidden;
                GdCustomer.Visibility = Visibility.Hidden;
                BtRefresh.Visibility = Visibility.Hidden;
                BtClose.Visibility = Visibility.Hidden;
                TbVersion.Visibility = Visibility.Hidden;

            }
            else
            {
                BtShow.Visibility = Visibility.Visible;
                BtHide.Visibility = Visibility.Collapsed;
                SpTime.Visibility = Visibility.Visible;
                BdLan.Visibility = Visibility.Visible;
                GdStartStop.Visibility = Visibility.Visible;
                GdCustomer.Visibility = Visibility.Visible;
                BtRefresh.Visibility = Visibility.Visible;
                BtClose.Visibility = Visibility.Visible;
                TbVersion.Visibility = Visibility.Visible;
            }

        }
    }
}
