/*
 * Runs a two-pane live interpretation window that captures either microphone or speaker audio,
 * shows recognized source text on the left and its translation on the right, and bills the session
 * in timed steps. A start click saves the language pair, checks the balance for category 18 and
 * asks TcMicrosoftManager for a token. The window registers itself as that manager's listener, so
 * OnTokenSuccess, OnRecognizer and OnError call back into it. The first token opens an order (op
 * 1), which starts recording and recognition. Every ninth second of the recording clock charges
 * the order again (op 2) and updates the history row, and stopping closes the order (op 3) before
 * recognition is torn down. Failure paths go through CanStopTips or ShowStopTips, which turn a
 * numeric code into a message and a recharge flag.
 */
using FentaLia.Model;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using YMW_MEET.Utils;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Sqlite;
using QualaRio.Utils;
using static FentaLia.Utils.TcMicrosoftManager;
using WpfAppTest.Model;
using FentaLia.Sqlite;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// ODoubleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ODoubleWindow : Window, IOnMicrosoftListener
    {
        //订单号
        private string DeductionNo = "";
        //订单创建时间【用于保存历史记录和更新历史记录】
        private string CreateTime = "";
        //是否是麦克风
        private readonly bool isMic;
        //音频保存路径
        private string AudioFilePath;
        /// <summary>
        /// Timestamp id of the latest history item written by AddData; it is regenerated for each
        /// inserted row.
        /// </summary>
        private string RecordItemId;

        /// <summary>
        /// Font size and brushes are read once in InitData and copied into every new TranslateBean
        /// row.
        /// </summary>
        private int FontSize;
        private Brush OriginalBrush;
        private Brush TranslateBrush;

        /// <summary>
        /// Backing collections for the two list views. Rows are matched by Id, so each pane holds
        /// one row per recognized segment.
        /// </summary>
        private readonly ObservableCollection<FentaLia.Model.TranslateBean> LeftTranslateBeans = new ObservableCollection<FentaLia.Model.TranslateBean>();
        private readonly ObservableCollection<FentaLia.Model.TranslateBean> RightTranslateBeans = new ObservableCollection<FentaLia.Model.TranslateBean>();

        /// <summary>
        /// Found only after each list view has loaded; until then they stay null and auto-scrolling
        /// is skipped.
        /// </summary>
        private ScrollViewer LeftLvScrollViewer;
        private ScrollViewer RightLvScrollViewer;

        /// <summary>
        /// Id of the row currently being filled in each pane. Partial results overwrite that row,
        /// and a final result moves both counters on by one.
        /// </summary>
        private int LeftTranslationId = 1;
        private int RightTranslationId = 1;

        //超级双语通用拿值
        private string fromNameSuper = "英语（美国）";
        /// <summary>
        /// Key fields hold the combo box Value that is used for selection. The Tkey fields hold the
        /// item's ChangeValue. InitView and the selection handlers overwrite these defaults.
        /// </summary>
        private string fromKeySuper = "en-US";
        private string fromTkeySuper = "en";
        private string toNameSuper = "简体中文";
        private string toKeySuper = "zh-Hans";
        private string toTkeySuper = "zh-CN";

        /// <summary>
        /// Whole seconds of the current recording, taken from the recorder's time event and saved
        /// into history as the duration.
        /// </summary>
        private int elapsedSeconds = 0;

        /// <summary>
        /// Last second at which a periodic charge was fired, so repeated time events within the
        /// same second charge only once.
        /// </summary>
        private int? _lastDeductionSecond = null;

        //是否可以循环扣费
        private bool isCanCycle;

        /// <summary>
        /// Builds the view first, then the stored display settings, and only then subscribes to the
        /// manager and recorder events, so callbacks find the collections and brushes ready.
        /// </summary>
        public ODoubleWindow(bool isMic)
        {
            InitializeComponent();

            this.isMic = isMic;

            InitView();
            InitData();
            InitListener();
        }

        /// <summary>
        /// Binds both panes to their collections, then sets the title text and fills the language
        /// combo boxes. It preselects the pair from the saved category-18 record, or falls back to
        /// en-US → zh-Hans when there is none.
        /// </summary>
        private void InitView()
        {
            LvLeftData.ItemsSource = LeftTranslateBeans;
            LvLeftData.Loaded += ListView_Loaded_Lv_Left;


            LvRightData.ItemsSource = RightTranslateBeans;
            LvRightData.Loaded += ListView_Loaded_Lv_Right;


            //谁的双语
            string who = isMic ? "麦克风" : "扬声器(耳机)";
            TbDesc.Text = "双语同传（" + who + "）";

            string s1 = AppStorage.Instance.Get("BaseUrlName", "");
            TbVersion.Text = "译妙蛙翻译官：V2.7.7 " + s1;

            //语言包下拉
            LanRecordBean superRecord = UserUtils.GetLanRecord(18);
            CbFrom.ItemsSource = DataUtils.GetSuperFromList();
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";

            CbTo.ItemsSource = DataUtils.GetSuperToList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";
            //需要选中哪个
            if (superRecord != null)
            {
                this.fromKeySuper = superRecord.FromKey;
                this.toKeySuper = superRecord.ToKey;
            }
            else
            {
                this.fromKeySuper = "en-US";
                this.toKeySuper = "zh-Hans";
            }

            // SelectedValue selects the item whose "Value" equals the key; a key with no matching
            // item leaves the box without a selection.
            CbFrom.SelectedValue = fromKeySuper;
            CbTo.SelectedValue = toKeySuper;
        }


        /// <summary>
        /// Loads the font size (default 16) and the original and translation colour types (defaults
        /// 1 and 2), then converts each type to a brush.
        /// </summary>
        private void InitData()
        {
            FontSize = AppStorage.Instance.Get<int>("FontSize", 16);

            int OValue = AppStorage.Instance.Get<int>("OFontType", 1);
            OriginalBrush = OftenUtlis.FontBrush(OValue);

            int TValue = AppStorage.Instance.Get<int>("TFontType", 2);
            TranslateBrush = OftenUtlis.FontBrush(TValue);

            OftenUtlis.SetBoderBg(BrTop);
        }

        /// <summary>
        /// The time handler carries the billing rhythm. At 9, 18, 27 … seconds it charges once and
        /// saves history. Example: updates at 9.1 s and 9.6 s both give elapsedSeconds 9, and only
        /// the first passes the _lastDeductionSecond check.
        /// </summary>
        private void InitListener()
        {
            TcMicrosoftManager.Instance.SetOnMicrosoftListener(this);

            //时间监听
            WavRecordManager.Instance.OnTimeUpdated += async time =>
            {
                // The recorder's event may arrive off the UI thread, so the clock text is set
                // through the dispatcher.
                Dispatcher.Invoke(() =>
                {
                    TbTime.Text = time.ToString(@"hh\:mm\:ss");
                });
                elapsedSeconds = (int)time.TotalSeconds;
                if (elapsedSeconds > 0 && elapsedSeconds % 9 == 0)
                {
                    if (!_lastDeductionSecond.HasValue || _lastDeductionSecond.Value != elapsedSeconds)
                    {
                        _lastDeductionSecond = elapsedSeconds;
                        CycleDeduction();
                        await SaveHistory();
                    }
                }
            };
        }

        /// <summary>
        /// The ScrollViewer lives inside the list view's template, so the search waits for Loaded,
        /// when the visual tree exists.
        /// </summary>
        private void ListView_Loaded_Lv_Left(object sender, RoutedEventArgs e)
        {
            LeftLvScrollViewer = FindScrollViewer(LvLeftData);
        }

        private void ListView_Loaded_Lv_Right(object sender, RoutedEventArgs e)
        {
            RightLvScrollViewer = FindScrollViewer(LvRightData);
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns d itself if it is a ScrollViewer,
        /// otherwise the first one found among its descendants in child order, or null if there is
        /// none.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer viewer)
            {
                return viewer;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                var descendant = FindScrollViewer(child);
                if (descendant != null) return descendant;
            }

            return null;
        }


        /// <summary>
        /// Copies the chosen item's display name, selection key and ChangeValue into the "from"
        /// fields, which later go into the saved record and billing requests. A null selection
        /// leaves the fields unchanged.
        /// </summary>
        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean bean = (LanSuperBean)CbFrom.SelectedItem;
            if (bean != null)
            {
                fromNameSuper = bean.Name;
                fromKeySuper = bean.Value;
                fromTkeySuper = bean.ChangeValue;
            }
        }

        /// <summary>
        /// Same as the "from" handler, for the target language fields.
        /// </summary>
        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean bean = (LanSuperBean)CbTo.SelectedItem;
            if (bean != null)
            {
                toNameSuper = bean.Name;
                toKeySuper = bean.Value;
                toTkeySuper = bean.ChangeValue;
            }
        }

        //切换
        private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // All four codes must be non-empty because each one is reassigned to the opposite
            // side. If any is missing, a tip asks the user to switch manually and nothing changes.
            if (string.IsNullOrEmpty(fromKeySuper) || string.IsNullOrEmpty(fromTkeySuper) || string.IsNullOrEmpty(toKeySuper) || string.IsNullOrEmpty(toTkeySuper))
            {
                OftenUtlis.ShowTips("暂不支持该语言的快捷切换，请手动切换", 0, "");
                return;
            }

            // The old values are copied to locals first, so the four assignments below read the
            // pre-swap codes and not ones already overwritten.
            string from = this.fromKeySuper;
            string fromT = this.fromTkeySuper;
            string to = this.toKeySuper;
            string toT = this.toTkeySuper;

            this.fromKeySuper = toT;
            this.fromTkeySuper = to;
            this.toKeySuper = fromT;
            this.toTkeySuper = from;

            // Reselecting by the new keys updates both combo boxes to match the swapped fields.
            CbFrom.SelectedValue = fromKeySuper;
            CbTo.SelectedValue = toKeySuper;
        }

        //开始
        private void BtStart_Click(object sender, RoutedEventArgs e)
        {
            // Stores the current pair as JSON under "LanRecordDouble" before the balance check, so
            // the choice is kept even if starting fails.
            LanRecordBean lan = new LanRecordBean(fromNameSuper, fromKeySuper, toNameSuper, toKeySuper, "双语同传", 18);
            string json = JsonConvert.SerializeObject(lan, JsonUtil.Settings);
            AppStorage.Instance.Put("LanRecordDouble", json);

            // With no usable balance, a tip offers recharging and the goods window, and no token
            // is requested.
            if (!OftenUtlis.IsCanUse(18))
            {
                EndTipsWindow.ShowInstance(false, "余额不足，请充值", 1, () =>
                {
                    EndTipsWindow._instance.Close();
                    GoodsWindow.ShowWindow();
                });
                return;
            }

            // Controls are locked and a loading overlay shown until StartRecognizer or an error
            // path releases them.
            SetViewEnabled(false);

            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            TcMicrosoftManager.Instance.StartTokenRefresh(18, isMic);
        }

        //结束
        private void BtStop_Click(object sender, RoutedEventArgs e)
        {
            // A user stop uses code 0: the order is closed and the view is reset without an error
            // dialog.
            CanStopTips(0);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops recognition with code 0 so no dialog appears. It clears the recorder's handlers so
        /// time events no longer reach this window, then tears down subtitle sharing and publishes
        /// a MainType 3 event before the base close.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            StopRecognizer(0);
            WavRecordManager.Instance.ClearEventHandlers();
            ShareCodeWindow.HideWindow();

            await SubtitleSharingManager.Instance.DestroyConnectionAsync();
            SimpleEventBus.Publish(new EventMain
            {
                IsSend = true,
                MainType = 3
            });
            base.OnClosed(e);
        }

        //拖动
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer pressed when it runs, so any
            // exception is swallowed.
            try
            {
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Always refreshes the version line with the returned area. Only when isInit is true does
        /// it open the billing order; other calls just update the label.
        /// </summary>
        public void OnTokenSuccess(string area, bool isInit)
        {
            Dispatcher.Invoke(() =>
            {
                string s1 = AppStorage.Instance.Get("BaseUrlName", "");

                TbVersion.Text = "译妙蛙翻译官：V2.7.7（" + area + "） " + s1;
            });

            if (isInit)
            {
                StartDeduction();
            }
        }

        /// <summary>
        /// Bridges the listener callback into AddData; the id argument is not used.
        /// </summary>
        public async void OnRecognizer(long id, string originalText, string translateText, bool isLast)
        {
            await AddData(originalText, translateText, isLast);
        }


        /// <summary>
        /// Updates both panes for the same segment. On a final result it advances both row ids and
        /// stores the original and translated text as two separate history items under CreateTime,
        /// each with its own millisecond timestamp id.
        /// </summary>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            Task taskLeft = AddLeftData(OriginalText);
            Task taskRight = AddRightData(TranslateText);
            await Task.WhenAll(taskLeft, taskRight);

            if (isLast)
            {
                RecordItemId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                //入库
                LeftTranslationId++;
                RightTranslationId++;
                await HistoryListManager.Instance.InsertData(RecordItemId, CreateTime, OriginalText, "");

                RecordItemId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                //入库
                await HistoryListManager.Instance.InsertData(RecordItemId, CreateTime, "", TranslateText);
            }
        }

        /// <summary>
        /// Finds the row for the current segment. If it exists, the original text is overwritten in
        /// place, so partial results replace each other; otherwise a new row is added on the UI
        /// thread.
        /// </summary>
        private Task AddLeftData(string OriginalText)
        {
            FentaLia.Model.TranslateBean bean = LeftTranslateBeans.FirstOrDefault(i => i.Id == LeftTranslationId);
            if (bean != null)
            {
                bean.OriginalText = OriginalText;
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    LeftTranslateBeans.Add(new FentaLia.Model.TranslateBean(LeftTranslationId, OriginalText, "", FontSize, FontSize, OriginalBrush, TranslateBrush, true, true));
                });
            }

            // Scrolls to the end only if the view was already at the bottom, so a user reading
            // earlier lines is not pulled down.
            Dispatcher.Invoke(() =>
            {
                if (LeftLvScrollViewer != null)
                {
                    if (OftenUtlis.IsScrolledToBottom(LeftLvScrollViewer))
                    {
                        LeftLvScrollViewer?.ScrollToEnd();
                    }
                }
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Mirrors AddLeftData for translations; new rows take LeftTranslationId, which stays equal
        /// to RightTranslationId because AddData increments both together.
        /// </summary>
        private Task AddRightData(string TranslateText)
        {
            FentaLia.Model.TranslateBean bean = RightTranslateBeans.FirstOrDefault(i => i.Id == RightTranslationId);
            if (bean != null)
            {
                bean.TranslateText = TranslateText;
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    RightTranslateBeans.Add(new FentaLia.Model.TranslateBean(LeftTranslationId, "", TranslateText, FontSize, FontSize, OriginalBrush, TranslateBrush, true, true));
                });
            }

            Dispatcher.Invoke(() =>
            {
                if (RightLvScrollViewer != null)
                {
                    if (OftenUtlis.IsScrolledToBottom(RightLvScrollViewer))
                    {
                        RightLvScrollViewer?.ScrollToEnd();
                    }
                }
            });

            return Task.CompletedTask;
        }


        /// <summary>
        /// Upserts the session's history entry keyed by CreateTime with the elapsed seconds as
        /// "Ns", the current time, the audio path and a title built from CreateTime. A failure is
        /// logged at level 3 rather than thrown, so the periodic timer and stop paths continue.
        /// </summary>
        private async Task SaveHistory()
        {
            string name = "双语同传" + CreateTime;

            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime,
                    elapsedSeconds + "s", DateTime.Now.ToString("yyyyMMddHHmmss"),
                    AudioFilePath, name, 18);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("插入历史记录失败", e.ToString(), 3);
            }
        }

        /// <summary>
        /// Code 1 is a key failure at start, before billing began, so it only shows a tip. Any
        /// other code goes through CanStopTips, which closes the order and stops recognition.
        /// </summary>
        public void OnError(int type)
        {
            if (type == 1)
            {
                ShowStopTips(1);
                return;
            }
            CanStopTips(type);
        }


        //开始扣费
        private async void StartDeduction()
        {
            // op 1 opens a billing order for category 18 with the current language names; the
            // returned order number is reused by later charges and the close request.
            var postParams = new
            {
                cateID = 18,
                op = 1,
                orderNo = "",
                orderId = "",
                from = fromNameSuper,
                to = toNameSuper
            };
            try
            {
                var deductionNo = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", postParams);

                // Enables periodic charging; an empty order number keeps the previous DeductionNo.
                isCanCycle = true;

                if (!string.IsNullOrEmpty(deductionNo))
                {
                    DeductionNo = deductionNo;
                }

                StartRecognizer();
            }
            catch (ApiException e)
            {
                // On an API error the token refresh is stopped. A message containing the
                // low-balance text maps to code 3, which offers recharge; anything else maps to
                // code 4.
                TcMicrosoftManager.Instance.DestroyTokenScheduler();
                if (e.Message.Contains("余额不足"))
                {
                    ShowStopTips(3);
                    return;
                }

                ShowStopTips(4);
            }
        }

        //开始识别
        private async void StartRecognizer()
        {
            // Each session gets a fresh CreateTime, and both the audio file name and the history
            // key derive from it, e.g. 20240101120000 gives audioWav/20240101120000_Record.wav.
            // The history row is written before recording starts, so later saves can update it.
            elapsedSeconds = 0;
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            AudioFilePath = AppDomain.CurrentDomain.BaseDirectory + "/audioWav/" + CreateTime + "_Record.wav";
            await SaveHistory();

            WavRecordManager.Instance.StartRecording(AudioFilePath, isMic);

            await TcMicrosoftManager.Instance.StartRecognizer();

            // Old rows are cleared only after the recognizer has started, then the Stop button is
            // shown and the overlay removed.
            Dispatcher.Invoke(() =>
            {
                LeftTranslateBeans.Clear();
                RightTranslateBeans.Clear();
                ShowStop(true);
                LoadingOverlay.Hide();
            });
        }

        //循环扣费
        private async void CycleDeduction()
        {
            // Ignored unless an order is open, so time events after a stop or a failed start do
            // not charge.
            if (!isCanCycle)
            {
                return;
            }

            var postParams = new
            {
                cateID = 18,
                op = 2,
                orderNo = DeductionNo,
                orderId = "",
                from = fromNameSuper,
                to = toNameSuper
            };

            // Error texts map to stop codes: low balance 5 (recharge), order state error 9, charge
            // failure 10, and any other API error 6.
            try
            {
                _ = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", postParams);

            }
            catch (ApiException e)
            {
                if (e.Message.Contains("余额不足"))
                {
                    CanStopTips(5);
                    return;
                }

                if (e.Message.Contains("订单状态异常"))
                {
                    CanStopTips(9);
                    return;
                }

                if (e.Message.Contains("扣费失败"))
                {
                    CanStopTips(10);
                    return;
                }

                CanStopTips(6);
            }
        }

        //结束扣费
        private async void StopDeduction(int type)
        {
            // Blocks further periodic charges before sending op 3. Recognition is stopped with the
            // same code whether the close request succeeds or fails with an ApiException.
            isCanCycle = false;
            var postParams = new
            {
                cateID = 18,
                op = 3,
                orderNo = DeductionNo,
                orderId = "",
                from = fromNameSuper,
                to = toNameSuper
            };
            try
            {
                _ = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", postParams);
                StopRecognizer(type);
            }
            catch (ApiException)
            {
                StopRecognizer(type);
            }
        }

        //关闭识别
        private async void StopRecognizer(int type)
        {
            // Stops recording and recognition, then saves history once more so the final duration
            // is stored. Code 0 just restores the idle view; other codes show a dialog after the
            // overlay is hidden.
            WavRecordManager.Instance.StopRecording(isMic);
            await TcMicrosoftManager.Instance.StopRecognizer(true);
            //保存历史
            await SaveHistory();

            if (type == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    SetViewEnabled(true);
                    ShowStop(false);
                    LoadingOverlay.Hide();
                });
                return;
            }

            string tips = "";
            int edType = 0;

            // Codes 2, 6, 7, 8, 9 and 10 are plain failures; only code 5 sets edType 1, which
            // makes the dialog's action open the recharge window. An unlisted code leaves the tip
            // empty.
            switch (type)
            {
                case 2:
                    tips = "扣费时获取密钥失败";
                    edType = 0;
                    break;
                case 5:
                    tips = "扣费时，余额不足，请充值";
                    edType = 1;
                    break;
                case 6:
                    tips = "扣费时请求失败";
                    edType = 0;
                    break;
                case 7:
                    tips = "轮询密钥失败，请稍后再试";
                    edType = 0;
                    break;
                case 8:
                    tips = "连接同传服务器失败，请稍后再试";
                    edType = 0;
                    break;
                case 9:
                    tips = "订单状态异常";
                    edType = 0;
                    break;
                case 10:
                    tips = "扣费失败";
                    edType = 0;
                    break;
            }

            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Hide();
                EndTipsWindow.ShowInstance(false, tips, edType, () =>
                {
                    EndTipsWindow._instance.Close();

                    StopType(edType == 1);
                });
            });
        }

        /// <summary>
        /// Handles failures before recognition runs: 1 key failure, 3 low balance with recharge, 4
        /// start request failure. Only code 1 hides the loading overlay here.
        /// </summary>
        private void ShowStopTips(int type)
        {
            string tips = "";
            int edType = 0;

            switch (type)
            {
                case 1:
                    tips = "开始时获取密钥失败";
                    edType = 0;
                    break;
                case 3:
                    tips = "余额不足，请充值";
                    edType = 1;
                    break;
                case 4:
                    tips = "开始扣费请求失败";
                    edType = 0;
                    break;
            }

            Dispatcher.Invoke(() =>
            {
                if (type == 1)
                {
                    LoadingOverlay.Hide();
                }

                // Closing the dialog unlocks the controls, restores the Start button and, for
                // edType 1, opens the goods window.
                EndTipsWindow.ShowInstance(false, tips, edType, () =>
                {
                    EndTipsWindow._instance.Close();

                    StopType(edType == 1);
                });
            });
        }

        /// <summary>
        /// The overlay is shown on the UI thread because callers can run on other threads, then the
        /// order is closed and recognition stopped asynchronously.
        /// </summary>
        private void CanStopTips(int type)
        {
            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Show(LoadingGrid, "结束中...", 40);
            });
            StopDeduction(type);
        }

        /// <summary>
        /// Returns the view to idle after an error dialog and opens the recharge window when asked.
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
        /// Stop is always enabled opposite to the other controls, so exactly one of Start and Stop
        /// is usable.
        /// </summary>
        private void SetViewEnabled(bool isEnabled)
        {
            Dispatcher.Invoke(() =>
            {
                BtStart.IsEnabled = isEnabled;
                BtStop.IsEnabled = !isEnabled;
                CbFrom.IsEnabled = isEnabled;
                IgChange.IsEnabled = isEnabled;
                CbTo.IsEnabled = isEnabled;
                BtRefresh.IsEnabled = isEnabled;
                BtClose.IsEnabled = isEnabled;
            });
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the two buttons share one place in the layout.
        /// </summary>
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

        /// <summary>
        /// 最小化
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Minimizes the window.
            WindowState = WindowState.Minimized;
        }


        /// <summary>
        /// Opens the shared customer window.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            QualaRio.WindowXaml.CustomerWindow.ShowWindow();
        }

        //刷新用户数据
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // The button is disabled and re-enabled around a synchronous call, so it is never seen
            // disabled.
            BtRefresh.IsEnabled = false;
            UserUtils.RefreshUserInfo();
            BtRefresh.IsEnabled = true;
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
        /// Compact mode: Hidden keeps each control's layout space so the window does not reflow,
        /// while the show/hide pair uses Collapsed so only one of them takes room.
        /// </summary>
        void ShowCzl(bool isShow)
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
