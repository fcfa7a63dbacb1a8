/*
 * Runs a live interview-assistance session. It records microphone or speaker audio, receives
 * recognized (and in mode 19 translated) sentences through IOnMicrosoftListener, and can send the
 * gathered sentences to a streaming AI endpoint for answers. The constructor starts a token
 * refresh, and the first successful token calls StartDeduction. That start charge, once it
 * succeeds, begins recording and recognition. Every 9 recorded seconds a cycle charge is sent and
 * the history row is updated. Failures go through ShowStopTips or CanStopTips, which leads to a
 * stop charge, recognizer shutdown and a tips dialog. Closing publishes EventMain carrying
 * mainType, which is 3 by default and 4 after a balance failure.
 */
using FentaLia.Model;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using FentaLia.Model;
using FentaLia.NetBean;
using FentaLia.Utils;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SOLVODEX_MEET.Utils;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Sqlite;
using QualaRio.Utils;
using static FentaLia.Utils.TcMicrosoftManager;
using FentaLia.Sqlite;
using System.Net.Http;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// MeetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetWindow : Window, IOnMicrosoftListener
    {
        private readonly bool isMic;//是否是麦克风，否：扬声器
        private string AudioFilePath;//音频文件路径
        private string RecordItemId;//音频文件的ItemId
        /// <summary>
        /// Billing number returned by the start charge. It is sent as both deductionNo and actualNo
        /// in every charge request and stays empty until the server returns a value.
        /// </summary>
        private string DeductionNo = "";
        /// <summary>
        /// yyyyMMddHHmmss timestamp set in StartRecognizer. It forms the audio file name and is the
        /// first argument of every history update.
        /// </summary>
        private string CreateTime = "";
        private int FontSize;//文本大小
        private Brush OriginalBrush;//原文文字颜色
        private Brush TranslateBrush;//译文文字颜色
        private bool IsShowTranslate;//是否显示翻译
        /// <summary>
        /// Holds one item per sentence. The item whose Id equals TranslationId is the sentence
        /// still being recognized, and it is overwritten until a result with isLast arrives.
        /// </summary>
        private readonly ObservableCollection<TranslateBean> TranslateBeans = new();
        private int TranslationId = 1;//id标记
        private ScrollViewer? LvScrollViewer;//数据ScrollViewer
        private int elapsedSeconds = 0;// 已经进行的秒数
        /// <summary>
        /// Remembers the second of the last charge, so a repeated time event for the same second
        /// sends no second charge.
        /// </summary>
        private int? _lastDeductionSecond = null;//上次扣费的秒数，避免重复
        /// <summary>
        /// Set to 20 (normal) or 19 (with translation) in InitView. It is sent in every charge
        /// request and picks the history description.
        /// </summary>
        private int FunctionType;//功能分类，19：开启同传
        private string fromName = "";//原文语言名
        private string toName = "";//译文语言名
        /// <summary>
        /// Becomes true after a successful start charge and false at the start of StopDeduction.
        /// Timer ticks after that send no cycle charge.
        /// </summary>
        private bool isCanCycle;//是否可以继续扣费
        private bool isUserScrolling = false;// 是否是用户手动滚动
        private bool isUserScrollingTc = false;// 是否是用户手动滚动

        private readonly ObservableCollection<AiAnswerBean> AiAnswerBeans = new();
        private int AiAnswerId = 1;
        /// <summary>
        /// During AI streaming, decides whether chunks go to the current item's OriginalText or
        /// TranslateText. A "@@" chunk toggles it.
        /// </summary>
        private bool isOriginal = true;

        /// <summary>
        /// Published in EventMain from OnClosed. ShowMain sets it to 3 or 4 just before closing.
        /// </summary>
        private int mainType = 3;

        /// <summary>
        /// Set by the list's scroll handler. AddData scrolls to the end only while this is true.
        /// </summary>
        private bool shouldAutoScroll = true;
        private bool shouldAutoScrollTc = true;

        /// <summary>
        /// Order matters here. InitView sets FunctionType, which StartTokenRefresh receives, and
        /// InitListener registers this window as the listener before the refresh can report back.
        /// The loading overlay stays until StartRecognizer or an error path hides it.
        /// </summary>
        public MeetWindow(bool isMic, bool isNormal)
        {
            InitializeComponent();
            this.isMic = isMic;
            InitView(isNormal);
            InitData();
            InitListener();
            LoadingOverlay.Show((Grid)this.FindName("LoadingGrid")!, "获取中...");
            TcMicrosoftManager.Instance.StartTokenRefresh(FunctionType, isMic);
        }

        private void InitView(bool isNormal)
        {
            LvData.ItemsSource = TranslateBeans;
            LvData.Loaded += ListView_Loaded_Lv;//获取LV的滚动对象
            SvTc.ScrollChanged += ScrollChanged_Tc;

            LvAnswerData.ItemsSource = AiAnswerBeans;

            // Language record 19 is read in both modes. Without a saved record, fixed default
            // language names are used.
            var lanRecord = UserUtils.GetLanRecord(19);
            fromName = lanRecord != null ? lanRecord.FromName : "英语（美国）";
            var model = isMic ? "麦克风" : "扬声器(耳机)";
            TbVersion.Text = "译妙蛙翻译官：V2.7.7";
            if (isNormal)
            {
                // Normal mode has no target language. toName stays empty, and new items are
                // created with the translation hidden.
                FunctionType = 20;
                TbDesc.Text = "AI面试提示（" + model + "）（" + fromName + "）";

                IsShowTranslate = false;
            }
            else
            {
                FunctionType = 19;
                toName = lanRecord != null ? lanRecord.ToName : "简体中文";
                TbDesc.Text = "AI面试提示（" + model + "）（" + fromName + "==>" + toName + "）";
                IsShowTranslate = true;
            }
        }

        private void InitData()
        {
            // Font size defaults to 16, and the font-type codes default to 1 and 2.
            // OftenUtlis.FontBrush maps each code to the brush used for new items.
            FontSize = AppStorage.Instance.Get<int>("FontSize", 16);

            var originalFont = AppStorage.Instance.Get<int>("OFontType", 1);
            OriginalBrush = OftenUtlis.FontBrush(originalFont);

            TbResult.Foreground = OriginalBrush;

            var translateFont = AppStorage.Instance.Get<int>("TFontType", 2);
            TranslateBrush = OftenUtlis.FontBrush(translateFont);
        }

        private void InitListener()
        {
            TcMicrosoftManager.Instance.SetOnMicrosoftListener(this);
            WavRecordManager.Instance.OnTimeUpdated += async (time) =>
            {
                // The label update goes through Dispatcher.Invoke so it runs on the UI thread,
                // whichever thread raises the event.
                this.Dispatcher.Invoke(() =>
                {
                    TbTime.Text = time.ToString(@"hh\:mm\:ss");
                });

                elapsedSeconds = (int)time.TotalSeconds;

                // 每9秒执行一次扣费
                if (elapsedSeconds > 0 && elapsedSeconds % 9 == 0)
                {
                    // 确保只执行一次
                    if (!_lastDeductionSecond.HasValue || _lastDeductionSecond.Value != elapsedSeconds)
                    {
                        // Example: at 27 s, 27 % 9 == 0, so a charge is sent and 27 is recorded. A
                        // second event at 27 s is skipped, and 28 s sends nothing.
                        _lastDeductionSecond = elapsedSeconds;
                        CycleDeduction();
                        // After each charge the history duration (elapsedSeconds + "s") is
                        // rewritten, so the stored length trails the recording by at most about 9
                        // seconds.
                        await SaveHistory();
                    }
                }
            };
        }

        protected override void OnClosed(EventArgs e)
        {
            // StopRecognizer(0) stops recording and recognition and saves history before the close
            // event is published.
            StopRecognizer(0);
            WavRecordManager.Instance.ClearEventHandlers();

            SimpleEventBus.Publish(new EventMain()
            {
                IsSend = true,
                MainType = mainType
            });

            base.OnClosed(e);
        }

        private void ListView_Loaded_Lv(object sender, RoutedEventArgs e)
        {
            // The ListView's ScrollViewer sits inside its template, so it can only be found by a
            // visual-tree walk after Loaded.
            LvScrollViewer = FindScrollViewer(LvData);
            if (LvScrollViewer != null)
            {
                LvScrollViewer.ScrollChanged += ListView_ScrollChanged_Lv;
            }
        }

        private void ListView_ScrollChanged_Lv(object sender, ScrollChangedEventArgs e)
        {
            // The bottom test allows 1 pixel of slack. For example, offset 499.5 with
            // ScrollableHeight 500 gives 499.5 >= 499, which counts as at the bottom and hides the
            // jump button.
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null) return;

            // 判断是否是人工滚动
            isUserScrolling = e.VerticalChange != 0;

            // 判断是否滚动到底部
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1;

            // 如果是人工滚动到底部，不自动滚动
            shouldAutoScroll = isAtBottom && !isUserScrolling;

            // 控制按钮显隐
            BtBottom.Visibility = isAtBottom ? Visibility.Hidden : Visibility.Visible;
        }

        private void ScrollChanged_Tc(object sender, ScrollChangedEventArgs e)
        {
            // Uses the same bottom and auto-scroll logic as the list handler, but for the text-box
            // viewer SvTc, with its own flags and button.
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null) return;

            // 判断是否是人工滚动
            isUserScrollingTc = e.VerticalChange != 0;

            // 判断是否滚动到底部
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1;

            // 如果是人工滚动到底部，不自动滚动
            shouldAutoScrollTc = isAtBottom && !isUserScrollingTc;

            // 控制按钮显隐
            BtTcBottom.Visibility = isAtBottom ? Visibility.Hidden : Visibility.Visible;
        }

        private void BtBottom_Click(object sender, RoutedEventArgs e)
        {
            // 手动滚动到底部
            if (LvScrollViewer != null)
            {
                // Scrolling to the end moves the view to the newest sentence, and the button is
                // hidden because the view is now at the bottom.
                LvScrollViewer?.ScrollToEnd();
                BtBottom.Visibility = Visibility.Hidden;  // 隐藏按钮
            }
        }

        private void BtTcBottom_Click(object sender, RoutedEventArgs e)
        {
            // 手动滚动到底部
            SvTc.ScrollToEnd();
            BtTcBottom.Visibility = Visibility.Hidden;  // 隐藏按钮
        }

        // 递归查找 ScrollViewer
        private ScrollViewer? FindScrollViewer(DependencyObject d)
        {
            // Searches depth-first, starting with d itself. It returns the first ScrollViewer
            // found, or null if the subtree has none.
            if (d is ScrollViewer viewer)
            {
                return viewer;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                var result = FindScrollViewer(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /*** 关闭窗口 */
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens a confirmation dialog. On confirm it shows loading in that dialog and ends
            // billing with type 0, and StopRecognizer then hides that loading and closes with
            // mainType 3.
            Dispatcher.Invoke(() =>
            {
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
                // DragMove throws if the left button is no longer pressed. The empty catch ignores
                // that case.
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch { }
        }

        #region 微软

        /*** 微软密钥更新成功 */
        public void OnTokenSuccess(string area, bool isInit)
        {
            // The area string is appended to the version label on every token success.
            Dispatcher.Invoke(() =>
            {
                TbVersion.Text = "译妙蛙翻译官：V2.7.7（" + area + "）";
            });
            // Only the initial token success starts billing. Later refreshes just update the
            // label.
            if (isInit)
            {
                StartDeduction();
            }
        }

        public async void OnRecognizer(long id, string originalText, string translateText, bool isLast)
        {
            // Passes each partial or final result to AddData. isLast marks the end of a sentence.
            await AddData(originalText, translateText, isLast);
        }

        #endregion 

        #region 数据处理

        /*** 实时数据 */
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            // Example: partials "Hel" and then "Hello" create and then overwrite item 1. A final
            // "Hello." with isLast saves it and moves TranslationId to 2, so the next partial
            // starts a new item.
            var timeBean = TranslateBeans.FirstOrDefault(i => i.Id == TranslationId);
            if (timeBean != null)
            {
                timeBean.OriginalText = OriginalText;
                timeBean.TranslateText = TranslateText;
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    TranslateBeans.Add(new TranslateBean(
                        TranslationId, OriginalText, TranslateText,
                        FontSize, FontSize, OriginalBrush, TranslateBrush,
                        true, IsShowTranslate
                    ));
                });
            }

            /*** 上滑到最底部三句，再自动滚动*/
            Dispatcher.Invoke(() =>
            {
                // Auto-scrolls only while the last scroll event left the list pinned, and only if
                // OftenUtlis.IsScrolledToBottom also agrees.
                if (shouldAutoScroll && LvScrollViewer != null)
                {
                    if (OftenUtlis.IsScrolledToBottom(LvScrollViewer))
                    {
                        LvScrollViewer?.ScrollToEnd();
                    }
                }
            });

            // A fresh timestamp on every call, passed as the item id when a final sentence is
            // inserted into the history list.
            RecordItemId = DateTime.Now.ToString("yyyyMMddHHmmss");
            if (isLast)
            {

                TranslationId++;

                // Only final sentences are stored and appended to TbResult. StartAiAnswer later
                // sends TbResult's text as the question.
                await HistoryListManager.Instance.InsertData(RecordItemId, CreateTime, OriginalText, TranslateText);

                Dispatcher.Invoke(() =>
                {
                    TbResult.AppendText(OriginalText + "\n");
                    if (shouldAutoScrollTc)
                    {
                        if (OftenUtlis.IsScrolledToBottom(SvTc))
                        {
                            SvTc.ScrollToEnd(); // 滚动到底部
                        }
                    }
                });
            }
        }

        #endregion 

        #region 历史记录

        /// <summary>
        /// 保存历史
        /// </summary>
        private async Task SaveHistory()
        {
            // The description depends on the mode and ends with CreateTime.
            string? FunctionDesc;
            if (FunctionType == 20)
            {
                FunctionDesc = "AI面试提示(普通)" + CreateTime;
            }
            else
            {
                FunctionDesc = "AI面试提示(同传)" + CreateTime;
            }
            // Failures are logged and not rethrown, so the timer, start and stop paths continue.
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime,
                    elapsedSeconds.ToString() + "s",
                    DateTime.Now.ToString("yyyyMMddHHmmss"),
                    AudioFilePath, FunctionDesc, FunctionType);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("插入历史记录失败", e.ToString());
            }
        }

        #endregion 


        #region 扣费状态

        /// <summary>
        /// Type 1 goes to ShowStopTips, which only shows a dialog. Any other type goes through
        /// CanStopTips, which sends the stop charge and stops recognition before its dialog.
        /// </summary>
        public void OnError(int type)
        {
            // 余额不足，停止录制
            if (type == 1)
            {
                ShowStopTips(1);
                return;
            }
            CanStopTips(type);
        }

        // 开始扣费
        private async void StartDeduction()
        {
            // Start, cycle and stop charges all post to the same endpoint and differ only in
            // deductionType: 1, 2 or 3.
            var reqData = new { functionType = FunctionType, deductionType = 1, deductionNo = DeductionNo, actualNo = DeductionNo, originalLanguage = fromName, translateLanguage = toName };
            try
            {
                var beginMoney = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", reqData);
                isCanCycle = true;
                // A non-empty response becomes the billing number used by the later cycle and stop
                // charges.
                if (!string.IsNullOrEmpty(beginMoney))
                {
                    DeductionNo = beginMoney;
                }

                // Recording and recognition start only after the start charge succeeds.
                StartRecognizer();
            }
            catch (ApiException e)
            {
                // On failure the token refresh is torn down. Insufficient balance shows tips type
                // 3, which leads to mainType 4, and any other error shows type 4, which leads to
                // mainType 3.
                TcMicrosoftManager.Instance.DestroyTokenScheduler();
                if (e.Message.Contains("余额不足"))
                {
                    ShowStopTips(3);
                    return;
                }
                ShowStopTips(4);
            }
        }

        private async void StartRecognizer()
        {
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The WAV file is named after CreateTime inside an audioWav folder under the
            // application directory.
            AudioFilePath = AppDomain.CurrentDomain.BaseDirectory + "/audioWav/" + CreateTime + "_Record.wav";

            // The history row is written with a 0s duration before recording starts.
            await SaveHistory();

            WavRecordManager.Instance.StartRecording(AudioFilePath, isMic);
            await TcMicrosoftManager.Instance.StartRecognizer(); // 开始识别
            Dispatcher.Invoke(() =>
            {
                LoadingOverlay.Hide();
            });
        }

        // 持续扣费
        private async void CycleDeduction()
        {
            // Skips the charge once billing has stopped or never started.
            if (!isCanCycle)
            {
                return;
            }
            var reqData = new { functionType = FunctionType, deductionType = 2, deductionNo = DeductionNo, actualNo = DeductionNo, originalLanguage = fromName, translateLanguage = toName };
            try
            {
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", reqData);

            }
            catch (ApiException b)
            {
                // A failed cycle charge ends the session. An insufficient balance passes type 5,
                // which leads to mainType 4, and anything else passes type 6.
                if (b.Message.Contains("余额不足"))
                {
                    CanStopTips(5);
                    return;
                }
                CanStopTips(6);
            }
        }

        //结束扣费
        private async void StopDeduction(int type)
        {
            // isCanCycle is cleared before the request so no cycle charge goes out during the
            // stop. Recognition is stopped whether the stop request succeeds or throws
            // ApiException.
            isCanCycle = false;
            var reqData = new { functionType = FunctionType, deductionType = 3, deductionNo = DeductionNo, actualNo = DeductionNo, originalLanguage = fromName, translateLanguage = toName };
            try
            {
                await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", reqData);
                StopRecognizer(type);
            }
            catch (ApiException)
            {
                StopRecognizer(type);
            }
        }

        private async void StopRecognizer(int type)
        {
            // Stops recording and recognition, then saves history with the final duration.
            WavRecordManager.Instance.StopRecording(isMic);
            await TcMicrosoftManager.Instance.StopRecognizer(false);
            await SaveHistory();
            // Type 0 is the user-confirmed end. It hides the confirm dialog's loading and closes
            // with mainType 3, but only if that dialog instance exists.
            if (type == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    var instance = EndTipsWindow._instance;
                    if (instance != null)
                    {
                        instance?.HideLoading();
                        ShowMain(3);
                    }
                });
            }
            else
            {
                string tips = "";
                int edType = 0;
                // Maps the error type to a message. Only type 5 sets edType 1, and a type without
                // a branch leaves tips empty and edType 0.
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
                Dispatcher.Invoke(() =>
                {
                    LoadingOverlay.Hide();

                    EndTipsWindow.ShowInstance(false, tips!, edType, new Action(() =>
                    {
                        // Closes the tips dialog, then closes this window through ShowMain: edType
                        // 1 gives mainType 4, otherwise 3.
                        EndTipsWindow._instance.Close();
                        if (edType == 1)
                        {
                            ShowMain(4);
                            return;
                        }
                        ShowMain(3);
                    }));
                });
            }
        }

        private void ShowStopTips(int type)
        {
            string tips = "";
            int edType = 0;
            // These types are raised before recording begins. Only type 3 sets edType 1, which
            // later leads to mainType 4.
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

            Dispatcher.Invoke(() =>
            {
                // Only type 1 hides the loading overlay here.
                if (type == 1)
                {
                    LoadingOverlay.Hide();
                }
                EndTipsWindow.ShowInstance(false, tips!, edType, new Action(() =>
                {
                    EndTipsWindow._instance.Close();
                    if (edType == 1)
                    {
                        ShowMain(4);
                        return;
                    }
                    ShowMain(3);
                }));
            });
        }

        private void CanStopTips(int type)
        {
            Dispatcher.Invoke(() =>
            {
                // Switches the overlay text to the ending message while the stop charge and
                // recognizer shutdown run.
                LoadingOverlay.Show((Grid)this.FindName("LoadingGrid")!, "结束中...");
            });
            StopDeduction(type);
        }

        #endregion 

        private void ShowMain(int mainType = 3)
        {
            // mainType must be stored before Close, because OnClosed publishes it.
            this.mainType = mainType;
            this.Close();
        }

        #region Ai回答

        private async Task StartAiAnswer()
        {
            // The question is every final sentence appended to TbResult since the last answer. An
            // empty box sends nothing.
            string question = TbResult.Text;
            if (string.IsNullOrEmpty(question))
            {
                return;
            }
            // Clearing the box means the next question holds only new sentences. The button stays
            // disabled until the stream completes or fails.
            TbResult.Text = "";
            BtAnswer.Content = "";
            BtAnswer.IsEnabled = false;
            LoadingOverlay.Show((Grid)this.FindName("LoadingAnswerGrid")!, "");

            // The role is read from storage each time, defaulting to an empty string.
            string role = AppStorage.Instance.Get<string>("MeetRole", "");

            var jsonObj = new JsonObject
                {
                    { "txt", question },
                    { "trans_language", toName },
                    { "original_language", fromName },
                    { "role", role },
                };

            var content = new StringContent(
                jsonObj.ToString(),
                System.Text.Encoding.UTF8,
                "application/json");

            // Previous answers are discarded and parsing state is reset for the new stream.
            AiAnswerBeans.Clear();
            AiAnswerId = 1;
            isOriginal = true;
            await StreamRequestHandler.StreamAsync("https://ai.translate-service.example/api/ai/stream", content, line =>
            {
                // Each line is JSON, and only a chunk exactly equal to "@@" toggles the mode.
                // Example: "Hi" creates item 1, then "@@" switches to translation, then "Hola"
                // fills TranslateText. A second "@@" switches back and moves AiAnswerId to 2, and
                // "Next" creates item 2.
                var Data = JsonConvert.DeserializeObject<AiResponse<AiAnswer>>(line)?.Data;
                if (Data != null)
                {
                    var lineResult = AiAnswerBeans.FirstOrDefault(i => i.Id == AiAnswerId);
                    if (lineResult != null)
                    {
                        string? tmpStr = Data.Content;
                        if (!string.IsNullOrEmpty(tmpStr))
                        {
                            if (tmpStr.Equals("@@"))
                            {
                                if (!isOriginal)
                                {
                                    isOriginal = true;
                                    AiAnswerId += 1;
                                }
                                else
                                {
                                    isOriginal = false;
                                }
                                tmpStr = tmpStr.Replace("@@", "");
                            }

                            if (isOriginal)
                            {
                                lineResult.OriginalText += tmpStr;
                            }
                            else
                            {
                                lineResult.TranslateText += tmpStr;
                            }
                        }
                    }
                    else
                    {
                        // The first chunk for a new id creates that item with the chunk as its
                        // original text and an empty translation.
                        AiAnswerBeans.Add(new AiAnswerBean(AiAnswerId, Data?.Content!, "", 14, true, true));
                        isOriginal = true;
                    }
                }
            }, () =>
            {
                // The completion and error callbacks both restore the button and hide the loading
                // overlay.
                Dispatcher.Invoke(() =>
                {
                    BtAnswer.Content = "回答";
                    BtAnswer.IsEnabled = true;
                    LoadingOverlay.Hide();
                });
            }, error =>
            {
                Dispatcher.Invoke(() =>
                {
                    BtAnswer.Content = "回答";
                    BtAnswer.IsEnabled = true;
                    LoadingOverlay.Hide();
                });
            });
        }

        private async void BtAnswer_Click(object sender, RoutedEventArgs e)
        {
            // Awaiting here means exceptions from StartAiAnswer surface through this async void
            // handler on the dispatcher.
            await StartAiAnswer();
        }

        #endregion 
    }
}
