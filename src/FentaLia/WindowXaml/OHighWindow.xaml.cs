/*
 * Runs a live translation session in a window: the user picks a language pair, and Start fetches a
 * key from the server and opens a WebSocket to the recognition service. Once the socket reports it
 * is connected, a billing order is opened and audio capture starts; the audio is streamed to the
 * socket and also recorded to a WAV file. Incoming JSON results are merged into one list row per
 * segment under a semaphore, and a final segment is saved and ends that row. While subtitle
 * sharing is on, each result is also forwarded to the share room. The WAV timer drives a charge
 * and a history save every 9 seconds. Every stop path runs through StopDeduction and then
 * StopRecognizer, which shows a tip chosen by a numeric type.
 */
using SOLVODEX_MEET.Utils;
using FentaLia.Model;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using FentaLia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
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
    /// OhighWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OHighWindow : Window
    {
        //译文参数
        ObservableCollection<TranslateBean> TranslateBeans { get; } = new ObservableCollection<TranslateBean>();
        /// <summary>
        /// Id of the segment being built now. Partial results keep overwriting the row with this
        /// id, and it only moves on when a final result arrives.
        /// </summary>
        int TranslationId = 1;
        /// <summary>
        /// Read from storage in InitData and passed as both the original and the translated size of
        /// every new row.
        /// </summary>
        int FontSize;//动态字体大小
        private Brush OriginalBrush;//原文画笔
        private Brush TranslateBrush;//译文画笔
        private bool IsShowOriginal;//是否显示原文
        private bool IsShowTranslate;//是否显示译文
        /// <summary>
        /// Defaults only. They are replaced by the stored language record in InitView and then by
        /// combo box selections.
        /// </summary>
        string fromNameHigh = "英语";
        string fromKeyHigh = "en";
        string toNameHigh = "简体中文";
        string toKeyHigh = "zh";

        /// <summary>
        /// Resolved after the list has loaded. While it is null, RequestAutoScroll does nothing and
        /// the bottom button cannot scroll.
        /// </summary>
        ScrollViewer LvScrollViewer;
        /// <summary>
        /// Recomputed on every scroll change. It is true only when the view sits at the end and the
        /// change was not a user scroll.
        /// </summary>
        bool shouldAutoScroll = true;
        /// <summary>
        /// Whole seconds reported by the WAV timer. It is reset in StartRecognizer and used for the
        /// 9-second billing cadence and for the stored duration.
        /// </summary>
        int elapsedSeconds = 0;

        /// <summary>
        /// Serializes AddData, so that the buffer merge, the history insert and the id increment of
        /// one message finish before the next message starts. SemaphoreSlim is used because the
        /// guarded section contains awaits, and a C# lock cannot span an await.
        /// </summary>
        private readonly SemaphoreSlim _addDataLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds, per segment id, the longest original and the longest translation seen so far.
        /// </summary>
        private readonly Dictionary<long, (string trans, string translate)> _buffer = new Dictionary<long, (string, string)>();
        /// <summary>
        /// Ids that already have a row, so a segment is never added to the list twice.
        /// </summary>
        private readonly HashSet<long> _addedIds = new HashSet<long>();

        /// <summary>
        /// Order number returned by the start-billing call. It is sent again with every periodic
        /// charge and with the stop call.
        /// </summary>
        string DeductionNo = "";
        /// <summary>
        /// Start timestamp in yyyyMMddHHmmss form. It keys the history record that SaveHistory
        /// keeps updating.
        /// </summary>
        string CreateTime = "";
        String RecordItemId;//记录的ID
        string AudioFilePath;//记录的Wav文件

        int? _lastDeductionSecond = null;//记录最后一次周期性扣费的秒数，防止毫秒误差导致多次扣费

        /// <summary>
        /// Set once billing has started and cleared at stop. While it is false, CycleDeduction
        /// returns without calling the server.
        /// </summary>
        bool isCanCycle = false;
        bool isUserScrolling;

        /// <summary>
        /// Ensures only one delayed scroll-to-end is queued at a time.
        /// </summary>
        bool _scrollPending = false;

        readonly bool isMic;

        /// <summary>
        /// Set in ConnectClient and cleared when sharing is turned off. Clicking the QR code does
        /// nothing while it is empty.
        /// </summary>
        string shareCodeUrl = "";

        /// <summary>
        /// isMic must be assigned before InitView, because the title and every later capture call
        /// depend on it.
        /// </summary>
        public OHighWindow(bool isMic)
        {
            InitializeComponent();
            this.isMic = isMic;
            InitView();
            InitData();
            InitListener();
        }

        private void InitView()
        {
            LvData.ItemsSource = TranslateBeans;
            LvData.Loaded += ListView_Loaded_Lv;
            string titleIsMic = isMic ? "麦克风" : "扬声器(耳机)";
            TbDesc.Text = "高精同传（" + titleIsMic + "）";
            string baseUrlName = AppStorage.Instance.Get<string>("BaseUrlName", "");//线路BaseUrl
            TbVersion.Text = "灵声翻译官：V2.7.7 " + baseUrlName;

            // Type 2 picks the stored language record for this mode. When none exists, the pair
            // falls back to en to zh.
            var recordBean = UserUtils.GetLanRecord(2);
            recordBean = UserUtils.GetLanRecord(2);
            CbFrom.ItemsSource = DataUtils.GetHighList();
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";

            CbTo.ItemsSource = DataUtils.GetHighList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";

            if (recordBean != null)
            {
                fromKeyHigh = recordBean.FromKey;
                toKeyHigh = recordBean.ToKey;
            }
            else
            {
                fromKeyHigh = "en";
                toKeyHigh = "zh";
            }
            // Setting SelectedValue raises SelectionChanged, which also fills in the display names
            // used by the billing calls.
            CbFrom.SelectedValue = fromKeyHigh;
            CbTo.SelectedValue = toKeyHigh;


        }

        /// <summary>
        /// ShowType 1 shows only the original, 2 shows only the translation, and any other value
        /// shows both. The values read here are copied into each row when it is created.
        /// </summary>
        private void InitData()
        {
            FontSize = AppStorage.Instance.Get<int>("FontSize", 16);
            //原文画笔
            int oBrushKey = AppStorage.Instance.Get<int>("OFontType", 1);
            OriginalBrush = OftenUtlis.FontBrush(oBrushKey);
            //译文画笔
            int tBrushKey = AppStorage.Instance.Get<int>("TFontType", 2);
            TranslateBrush = OftenUtlis.FontBrush(tBrushKey);
            int showType = AppStorage.Instance.Get<int>("ShowType", 3);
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

        /// <summary>
        /// All handlers attach to shared singletons. OnClosed removes them with ClearEventHandlers
        /// so that they stop calling into this window.
        /// </summary>
        private void InitListener()
        {
            WebSocketManager.Instance.OnConnect += (isConnect) =>
            {
                // A successful connect starts billing, and billing in turn starts recording. A
                // failed connect shows tip 1.
                if (isConnect)
                {
                    StartDeduction();
                }
                else
                {
                    ShowStopTips(1);
                }
            };
            WebSocketManager.Instance.OnSendError += (errorMsg) =>
            {
                // Only a transport write failure ends the session, with type 2. Any other send
                // error is ignored.
                if (errorMsg.Contains("Unable to write data to the transport connection"))
                {
                    CanStopTips(2);
                }
            };


            int blockSize = 2000;

            // Expects each speaker chunk to hold at least blockSize bytes, because BlockCopy
            // throws when the source is shorter.
            AudioRecordManager.Instance.OnDataAvailable += async (data) =>
            {
                if (isMic)
                {
                    await WebSocketManager.Instance.SendBinaryAsync(data);
                }
                else
                {
                    //扬声器只需要前面一半就行了
                    byte[] data1 = new byte[blockSize];
                    Buffer.BlockCopy(data, 0, data1, 0, blockSize);
                    await WebSocketManager.Instance.SendBinaryAsync(data1);
                }

            };

            // The timer event updates the clock through Dispatcher.Invoke. At 9, 18, 27 seconds
            // and so on it charges and saves history. If 9 is reported twice, the second report
            // matches _lastDeductionSecond and is skipped.
            WavRecordManager.Instance.OnTimeUpdated += async (time) =>
            {
                Dispatcher.Invoke(() =>
                {
                    TbTime.Text = time.ToString(@"hh\:mm\:ss");
                });
                elapsedSeconds = (int)time.TotalSeconds;
                //扣费逻辑 扣费逻辑 周期性扣费
                if (elapsedSeconds > 0 && (elapsedSeconds % 9) == 0)//每到9秒扣费
                {
                    if (_lastDeductionSecond == null || _lastDeductionSecond != elapsedSeconds)
                    {
                        _lastDeductionSecond = elapsedSeconds;
                        CycleDeduction();
                        //整9秒后，将数据保存到本地
                        await SaveHistory();
                    }
                }
            };

            // A message missing either the original or the translated text is dropped. Type 0
            // marks a final segment. AddData is awaited before forwarding to the share room. Any
            // exception, including bad JSON, is swallowed, so a broken message is simply lost.
            WebSocketManager.Instance.OnReceive += async (fmiJson) =>
            {
                try
                {
                    //处理接受到的信息
                    var jobj = JsonConvert.DeserializeObject<LocalHighBean>(fmiJson);
                    if (jobj != null && !string.IsNullOrEmpty(jobj.Text) && !string.IsNullOrEmpty(jobj.translate_text))
                    {
                        bool isLast = jobj.Type == 0;
                        string OriginalText = jobj.Text;
                        string TranslateText = jobj.translate_text;
                        await AddData(OriginalText, TranslateText, isLast);
                        this.Dispatcher.Invoke(() =>
                        {
                            if (BtShareStop.Visibility == Visibility.Visible)
                            {
                                SendShare(OriginalText, TranslateText, isLast);
                            }
                        });
                    }
                }
                catch (Exception)
                {

                }
            };
        }

        /// <summary>
        /// The ScrollViewer lives inside the ListView template, so it can only be found once the
        /// list has loaded.
        /// </summary>
        private void ListView_Loaded_Lv(object sender, RoutedEventArgs e)
        {
            LvScrollViewer = FindScrollViewer(LvData);
            if (LvScrollViewer != null)
            {
                LvScrollViewer.ScrollChanged += ListView_ScrollChanged_Lv;
            }
        }


        /// <summary>
        /// Any nonzero vertical change counts as user scrolling. The view counts as at the end when
        /// the offset is within 1 pixel of the maximum: with ScrollableHeight 500, an offset of
        /// 499.5 counts as the end. The bottom button is shown whenever the view is not at the end.
        /// </summary>
        private void ListView_ScrollChanged_Lv(object sender, ScrollChangedEventArgs e)
        {
            var sv = e.OriginalSource as ScrollViewer;
            if (sv == null)
            {
                return;
            }
            isUserScrolling = e.VerticalChange != 0;
            bool isScrolledToEnd = sv.VerticalOffset >= (sv.ScrollableHeight - 1);
            shouldAutoScroll = isScrolledToEnd && !isUserScrolling;
            BtBottom.Visibility = isScrolledToEnd ? Visibility.Collapsed : Visibility.Visible;

        }
        private void BtBottom_Click(object sender, RoutedEventArgs e)
        {
            if (LvScrollViewer != null)
            {
                LvScrollViewer.ScrollToEnd();
                BtBottom.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer it finds,
        /// which can be d itself. It returns null when none exists.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer sv)
                return sv;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                var result = FindScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// A null selection leaves the previous name and key in place.
        /// </summary>
        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem c = (CheckBoxItem)CbFrom.SelectedItem;
            if (c != null)
            {
                fromNameHigh = c.Name;
                fromKeyHigh = c.Value;
            }
        }

        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem c = (CheckBoxItem)CbTo.SelectedItem;
            if (c != null)
            {
                toNameHigh = c.Name;
                toKeyHigh = c.Value;
            }
        }

        /// <summary>
        /// Swaps the keys and reselects both boxes. The SelectionChanged handlers then re-read the
        /// swapped names as well.
        /// </summary>
        private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var temp = fromKeyHigh;
            fromKeyHigh = toKeyHigh;
            toKeyHigh = temp;
            CbFrom.SelectedValue = fromKeyHigh;
            CbTo.SelectedValue = toKeyHigh;

        }

        /// <summary>
        /// The language pair is saved before the balance check, so it is kept even when starting is
        /// refused. When the balance is too low, the dialog's button leads to the recharge window.
        /// </summary>
        private void BtStart_Click(object sender, RoutedEventArgs e)
        {
            string LanRecordStr = JsonConvert.SerializeObject(new LanRecordBean(this.fromNameHigh, this.fromKeyHigh, this.toNameHigh, this.toKeyHigh, @"高精同传", 2), JsonUtil.Settings);
            AppStorage.Instance.Put("LanRecordHigh", LanRecordStr);

            if (!OftenUtlis.IsCanUse(2))
            {
                //余额不足
                EndTipsWindow.ShowInstance(false, "余额不足，请充值", 1, () =>
                {
                    EndTipsWindow._instance.Close();
                    GoodsWindow.ShowWindow();
                });
                return;
            }
            SetViewEnabled(false);
            GetFmiToken();
        }


        /// <summary>
        /// ConnectAsync is not awaited, so the outcome arrives through OnConnect. The loading
        /// overlay stays up until StartRecognizer or a failure tip hides it.
        /// </summary>
        private async void GetFmiToken()
        {
            LoadingOverlay.Show(LoadingGrid, "连接中...", 40);
            try
            {
                var obj = await NetworkManager.GetAsync<string>("api/Member/GetFMIToken", null);
                var jobj = JObject.Parse(obj);
                string asrKey = (string)jobj["asr_key"];
                if (string.IsNullOrEmpty(asrKey))
                {
                    LoadingOverlay.Hide();
                    OftenUtlis.ShowTips("高精获取密钥失败，请稍候再试", 0, "");
                    return;
                }
                string fromTo = "wss://asr.example/stream?key=" + asrKey + "&type=" + fromKeyHigh + "&totype=" + toKeyHigh;

                WebSocketManager.Instance.ConnectAsync(fromTo);

            }
            catch (ApiException)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips("高精获取密钥失败，请稍候再试", 0, "");
            }
        }

        private void BtStop_Click(object sender, RoutedEventArgs e)
        {
            CanStopTips();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stops the session and detaches every singleton handler before closing sharing. It then
        /// publishes an event with MainType 3 before the base close runs.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            StopRecognizer();
            WebSocketManager.Instance.ClearEventHandlers();
            AudioRecordManager.Instance.ClearEventHandlers();
            WavRecordManager.Instance.ClearEventHandlers();
            ShareCodeWindow.HideWindow();
            await SubtitleSharingManager.Instance.DestroyConnectionAsync();
            QualaRio.Utils.SimpleEventBus.Publish(new FentaLia.Model.EventMain() { IsSend = true, MainType = 3 });

            base.OnClosed(e);
        }

        /// <summary>
        /// DragMove throws when the left button is no longer pressed. That exception is swallowed
        /// so the click does nothing.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 允许拖动窗口
            try
            {
                this.DragMove();
                this.WindowState = WindowState.Normal;
            }
            catch { }
        }

        /// <summary>
        /// Merges a result into the current segment by keeping the longer of the old and new text.
        /// For example, "Hel" followed by "Hello" leaves "Hello", and a later "Hell" does not
        /// shorten it. On a final result, the row is written to history and TranslationId advances,
        /// so the next message opens a new row.
        /// </summary>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            await _addDataLock.WaitAsync();
            try
            {
                // 初始化缓冲（如有必要）
                if (!_buffer.ContainsKey(TranslationId))
                {
                    _buffer[TranslationId] = ("", "");
                }

                var (prevRec, prevTrans) = _buffer[TranslationId];
                string newRec = OriginalText.Length >= prevRec.Length ? OriginalText : prevRec;
                string newTrans = TranslateText.Length >= prevTrans.Length ? TranslateText : prevTrans;
                _buffer[TranslationId] = (newRec, newTrans);
                // The lambda reads TranslationId when it runs, not when it is queued. Awaiting the
                // dispatcher operation ensures it has run before the increment below changes the
                // id.
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    var existing = TranslateBeans.FirstOrDefault(i => i.Id == TranslationId);
                    if (existing != null)
                    {
                        existing.OriginalText = newRec;
                        existing.TranslateText = newTrans;
                    }
                    else
                    {
                        // 判断 ID 是否已加过
                        if (!_addedIds.Contains(TranslationId))
                        {
                            TranslateBeans.Add(new TranslateBean(TranslationId, newRec, newTrans,
                                FontSize, FontSize, OriginalBrush, TranslateBrush,
                                IsShowOriginal, IsShowTranslate));
                            _addedIds.Add(TranslationId);
                        }
                    }
                }), DispatcherPriority.Background);
                RequestAutoScroll();
                if (isLast)
                {
                    // The record id is a timestamp to the second, so two final segments within the
                    // same second get the same id.
                    RecordItemId = DateTime.Now.ToString(@"yyyyMMddHHmmss");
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
        /// Scrolls only when auto-scroll is on, the viewer is known, no scroll is already pending
        /// and the view is at the bottom. The scroll to the end then runs after a 50 ms delay on
        /// the UI thread, and _scrollPending clears once it has run.
        /// </summary>
        private void RequestAutoScroll()
        {
            if (!shouldAutoScroll || LvScrollViewer == null)
            {
                return;
            }
            if (_scrollPending == true)
            {
                return;
            }
            if (shouldAutoScroll && LvScrollViewer != null && OftenUtlis.IsScrolledToBottom(LvScrollViewer))
            {
                _scrollPending = true;
                this.Dispatcher.BeginInvoke(new Func<Task>(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(50);
                    LvScrollViewer.ScrollToEnd();
                    _scrollPending = false;
                }), DispatcherPriority.Background);
            }

        }


        /// <summary>
        /// Updates the record keyed by CreateTime with the duration as a string such as "27s", the
        /// current time, the WAV path and a title. It runs at start (0s), at every 9-second tick
        /// and at stop. Failures are logged and never thrown.
        /// </summary>
        private async Task SaveHistory()
        {
            string title = @"高精同传" + CreateTime;
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime, elapsedSeconds.ToString() + "s", DateTime.Now.ToString(@"yyyyMMddHHmmss"), AudioFilePath, title, feature: 2);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("插入历史记录失败", e.ToString(), 3);
            }

        }

        /// <summary>
        /// Type 1 opens the billing order. An empty order number keeps the previous DeductionNo. On
        /// failure the socket is told to stop and is closed, and the tip is chosen from the message
        /// text: balance goes to 3 with recharge, order state to 9, charge failure to 10, and
        /// anything else to 4.
        /// </summary>
        private async void StartDeduction()
        {
            object obj = new
            {
                feature = 2,
                type = 1,
                order_no = "",
                microphone_no = "",
                lang_from = fromNameHigh,
                lang_to = toNameHigh
            };
            try
            {
                var order_no = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", obj);
                isCanCycle = true;
                if (!string.IsNullOrEmpty(order_no))
                    DeductionNo = order_no;
                StartRecognizer();
            }
            catch (ApiException ex)
            {
                await WebSocketManager.Instance.SendTextAsync("stop");
                await WebSocketManager.Instance.CloseAsync();


                if (ex.Message.Contains("余额不足"))
                {
                    ShowStopTips(3);
                }
                else if (ex.Message.Contains("订单状态异常"))
                {
                    CanStopTips(9);
                }
                else if (ex.Message.Contains("扣费失败"))
                {
                    CanStopTips(10);
                }
                else
                {
                    ShowStopTips(4);
                }
            }
        }

        /// <summary>
        /// Resets the clock, makes a new CreateTime and a WAV path with a sub-second timestamp, and
        /// saves the initial history record before recording begins. The previous session's rows
        /// are cleared only after recording has started.
        /// </summary>
        private async void StartRecognizer()
        {
            elapsedSeconds = 0;
            CreateTime = DateTime.Now.ToString(@"yyyyMMddHHmmss");
            AudioFilePath = AppDomain.CurrentDomain.BaseDirectory + "/audioWav/" + DateTime.Now.ToString(@"yyyyMMddHHmmssffff") + "_Record.wav";
            //保存历史记录
            await SaveHistory();

            AudioRecordManager.Instance.StartRecording(isMic);
            WavRecordManager.Instance.StartRecording(AudioFilePath, isMic);
            this.Dispatcher.Invoke(() =>
            {
                TranslateBeans.Clear();
                ShowStop(true);
                LoadingOverlay.Hide();
            });
        }

        /// <summary>
        /// Type 2 is a periodic charge against DeductionNo. A low balance stops with type 5 and any
        /// other API failure with type 6; both go through CanStopTips.
        /// </summary>
        private async void CycleDeduction()
        {
            if (!isCanCycle)
            {
                return;
            }
            object obj = new
            {
                feature = 2,
                type = 2,
                order_no = DeductionNo,
                microphone_no = "",
                lang_from = fromNameHigh,
                lang_to = toNameHigh
            };
            try
            {
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", obj);
            }
            catch (ApiException ex)
            {
                if (ex.Message.Contains("余额不足"))
                {
                    CanStopTips(5);
                }
                else
                {
                    CanStopTips(6);
                }
            }
        }

        /// <summary>
        /// isCanCycle is cleared first, so a timer tick during the stop request cannot charge
        /// again. StopRecognizer runs whether the type 3 call succeeds or throws an ApiException.
        /// </summary>
        private async void StopDeduction(int type)
        {
            isCanCycle = false;
            object obj = new
            {
                feature = 2,
                type = 3,
                order_no = DeductionNo,
                microphone_no = "",
                lang_from = fromNameHigh,
                lang_to = toNameHigh
            };
            try
            {
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", obj);
                StopRecognizer(type);
            }
            catch (ApiException)
            {
                StopRecognizer(type);
            }
        }

        /// <summary>
        /// Type 0 is a normal stop that only resets the controls. Type 2 means the server
        /// disconnected, 5 a low balance at a charge (which offers recharge), 6 a failed charge
        /// request, and 9 and 10 an order or charge error. Any other nonzero type shows an empty
        /// message. Recording and history are saved before any tip appears.
        /// </summary>
        private async void StopRecognizer(int type = 0)
        {
            await WebSocketManager.Instance.SendTextAsync("stop");
            await WebSocketManager.Instance.CloseAsync();
            AudioRecordManager.Instance.StopRecording(isMic);
            WavRecordManager.Instance.StopRecording(isMic);
            //保存历史记录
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
                    tips = "高精服务器异常断开连接";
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
        /// Shows start-phase failures: 1 is a failed connection, 3 a low balance (which offers
        /// recharge) and 4 a failed start-billing request. Only type 1 hides the loading overlay
        /// here. The dialog button resets the controls.
        /// </summary>
        private void ShowStopTips(int type)
        {
            string tips = "";
            int edType = 0;
            if (type == 1)
            {
                tips = "连接高精服务器失败";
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
        /// Shows the ending overlay and then stops billing. The default type 0 from the Stop button
        /// ends in a plain reset.
        /// </summary>
        private void CanStopTips(int type = 0)
        {
            this.Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Show(LoadingGrid, "结束中...", 40);
            });
            StopDeduction(type);
        }

        /// <summary>
        /// Restores the idle controls and opens the recharge window when asked.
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
        /// Stop is enabled exactly when the other controls are disabled. Invoke lets background
        /// continuations call this method.
        /// </summary>
        private void SetViewEnabled(bool isEnabled)
        {
            this.Dispatcher.Invoke(() =>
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
        /// Touches controls directly, so it is only called on the UI thread or from inside a
        /// Dispatcher.Invoke.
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
            // The button is re-enabled as soon as RefreshUserInfo returns.
            BtRefresh.IsEnabled = false;
            UserUtils.RefreshUserInfo();
            BtRefresh.IsEnabled = true;
        }

        private void BtShareStart_Click(object sender, RoutedEventArgs e)
        {
            //创建成功之后在修改，创建失败则不给启用分享
            CreateRoom();
        }

        /// <summary>
        /// Tears down the share connection before resetting the share buttons, which also clears
        /// shareCodeUrl.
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
            if (!string.IsNullOrEmpty(shareCodeUrl))
            {
                ShareCodeWindow.ShowWindow(shareCodeUrl);
            }
        }

        /// <summary>
        /// Turning sharing off also clears the URL, so the QR code can no longer open a stale link.
        /// </summary>
        private void ShowShareStop(bool isShowStop)
        {
            if (isShowStop)
            {
                BtShareStart.Visibility = Visibility.Collapsed;
                BtShareStop.Visibility = Visibility.Visible;
                IgCode.Visibility = Visibility.Visible;
            }
            else
            {
                BtShareStart.Visibility = Visibility.Visible;
                BtShareStop.Visibility = Visibility.Collapsed;
                IgCode.Visibility = Visibility.Collapsed;
                shareCodeUrl = "";
            }
        }

        /// <summary>
        /// The server returns a room id. A non-empty id is handed to ConnectClient, which hides the
        /// overlay on success or failure.
        /// </summary>
        private async void CreateRoom()
        {
            LoadingOverlay.Show(LoadingShareGrid, "", 15);
            try
            {
                var request = await ShareNetManager.PostAsync<string>(HttpUrl.CreateRoom, null);
                if (!string.IsNullOrEmpty(request))
                {
                    ConnectClient(request);
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips("创建字幕分享失败" + ex.Message, 0, "");
            }
        }

        /// <summary>
        /// Builds the viewer URL and the socket URL from the room id. On success the QR code is
        /// shown and the viewer URL is copied to the clipboard. The handlers are added on every
        /// call to the shared manager.
        /// </summary>
        private async void ConnectClient(string roomId)
        {
            shareCodeUrl = HttpUrl.RoomShareUrl + roomId;
            string connectUrl = HttpUrl.RoomWssURL + roomId;

            SubtitleSharingManager.Instance.ConnectionSuccessA += () =>
            {
                ShowShareStop(true);
                IgCode.Source = OftenUtlis.CreateQRCode(shareCodeUrl);
                ClipboardUtils.TrySetClipboardText(shareCodeUrl);
                LoadingOverlay.Hide();
            };
            SubtitleSharingManager.Instance.ConnectionFailedA += () =>
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips("创建字幕分享失败", 0, "");
            };
            await SubtitleSharingManager.Instance.ConnectAsync(connectUrl);

        }

        /// <summary>
        /// Type 1 marks a final segment and 2 a partial one. The time is always sent as 0.
        /// </summary>
        private static void SendShare(string originalText, string translateText, bool isLast)
        {
            int type = isLast ? 1 : 2;
            long time = 0;
            string json = OftenUtlis.GetWssJson(originalText, translateText, time, type);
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
        /// Hidden rather than Collapsed keeps the layout space, so the list does not move when the
        /// controls are hidden. Only the show and hide buttons collapse.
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
