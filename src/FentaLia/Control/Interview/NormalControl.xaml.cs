/*
 * Runs a paid live speech-transcription session and lets the user send the transcript to an AI
 * answer service. Pressing start checks login, balance and capture devices, then fetches a speech
 * token, builds the recognizer and calls the billing endpoint with status 1. That billing call
 * returns a bill number and then starts recording, a per-second billing timer and an 8-minute
 * token refresh. Recognition events fill a live list and a question box; the question box text is
 * posted to the AI endpoint and its streamed reply fills a second list. Pressing end, a failed
 * bill or a failed token refresh stops every capture and timer and writes the session's history
 * record.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using FentaLia.Common;
using FentaLia.dialog;
using FentaLia.Model;
using FentaLia.Properties;
using FentaLia.SqliteBean;
using FentaLia.Sqlite;
using FentaLia.window;
using NAudio.Wave;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using Application = System.Windows.Application;
using Border = System.Windows.Controls.Border;
using ComboBox = System.Windows.Controls.ComboBox;
using Config = WpfAppTest.Config;

namespace FentaLia.Control.Interview
{
    /// <summary>
    /// NormalControl.xaml 的交互逻辑
    /// </summary>
    public partial class NormalControl : UserControl
    {

        /// <summary>
        /// True between a completed start and the end of StopSuperTranslate; CanClose refuses
        /// closing while it is set.
        /// </summary>
        private bool IsStart = false;
        private readonly ObservableCollection<TranslateTextBean> TranslateTextBeans = new();
        /// <summary>
        /// Display name of the recognition language, sent to the AI service as original_language.
        /// </summary>
        private string FromNameSuper = "英语（美国）";
        /// <summary>
        /// Recognition language key given to the speech config; InitLan replaces it with the saved
        /// record when one exists.
        /// </summary>
        private string FromKeySuper = "en-US";
        /// <summary>
        /// Value of the chosen audio source; comparing it with the microphone literal selects
        /// microphone capture, and any other value selects system loopback capture.
        /// </summary>
        private string deviceName = "系统";
        /// <summary>
        /// Bill number returned by the status-1 billing call and sent with every later billing call
        /// of the session.
        /// </summary>
        private string BillNumber = "";
        private string AudioFilePath = "";
        private string CreateTime = "";
        private System.Windows.Threading.DispatcherTimer TokenTimer;
        private CancellationTokenSource TimeCts;
        private int TimeCount = 0;
        private bool IsSuccess = false;
        private int WaitTimes = 0;
        private string WrToken = "";
        private string WrArea = "";
        private SpeechRecognizer SpeechReco;
        private int TranslationId = 1;
        /// <summary>
        /// Latest interim recognition text not yet finalized, kept so that stopping can still save
        /// a half-spoken phrase.
        /// </summary>
        private string CenterOriginalText = "";

        /// <summary>
        /// Second-resolution timestamp used as the key of each transcript history line.
        /// </summary>
        private string timeId;
        private AudioRecorder audioRecorder;
        private MicrophoneRecorder microphoneRecorder;
        /// <summary>
        /// Loopback capture that feeds the recognizer's push stream; it is separate from
        /// audioRecorder, which writes the wav file.
        /// </summary>
        private WasapiLoopbackCapture recordCapture;

        private AiInterview aiInterview;
        /// <summary>
        /// Id of the answer row being filled by the AI stream.
        /// </summary>
        private int AiAnswerId = 1;
        private readonly ObservableCollection<AiAnswerBean> AiAnswerBeans = new();
        /// <summary>
        /// Font size of the answer rows; it cycles through 14, 16 and 18.
        /// </summary>
        private int FontSizeI = 14;

        public NormalControl(AiInterview aiInterview)
        {
            // The lists are bound to the observable collections before anything fills them, so
            // later Add and Clear calls show up without rebinding. InitLan is async void, so its
            // language selection lands after the constructor returns.
            InitializeComponent();
            this.aiInterview = aiInterview;
            LvContent.ItemsSource = TranslateTextBeans;
            LvAiContent.ItemsSource = AiAnswerBeans;
            SetStartState(0);
            InitMeetMode();
            InitDevice();
            InitLan();
        }

        public bool CanClose()
        {
            // Closing is allowed only when no session is running.
            return !IsStart;
        }

        private void InitDevice()
        {
            //获取人声选择列表
            CbSouce.ItemsSource = OftenUtils.getVoiceList();//工作音频来源
            // Items expose Value and Name; SelectionChanged reads the selected item's Value into
            // deviceName.
            CbSouce.SelectedValuePath = "Value";//工作音频来源
            CbSouce.DisplayMemberPath = "Name";//工作音频来源
            CbSouce.SelectedValue = deviceName;//工作音频来源
        }

        private void InitMeetMode()
        {
            //获取Ai会议模式列表
            CbModel.ItemsSource = OftenUtils.getAiMeetModel();//Ai模式
            CbModel.SelectedValuePath = "Value";
            CbModel.DisplayMemberPath = "Name";
            setDefault();
        }

        public void setDefault()
        {
            // Selecting this value keeps CbModel_SelectionChanged from switching the host view.
            CbModel.SelectedValue = "普通模式";
        }

        private async void InitLan()
        {
            LanRecordsBean? lanRecordsBean = null;
            // The saved language record is read off the UI thread; the lines after the await run
            // back on the UI thread to set the combo box.
            await Task.Run(() =>
            {
                lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.SuperType);
            });
            //获取超精语言列表
            CbSouceLan.ItemsSource = OftenUtils.getSuperFromList();
            CbSouceLan.SelectedValuePath = "Value";
            CbSouceLan.DisplayMemberPath = "Name";
            if (lanRecordsBean != null)
            {
                // A saved key overrides the en-US default; with no record the default field is
                // selected.
                FromKeySuper = lanRecordsBean.FromKey!;
            }
            CbSouceLan.SelectedValue = FromKeySuper;
        }

        private void CbSouce_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only CheckBoxItem selections update the device; anything else leaves the previous
            // value.
            if (CbSouce.SelectedItem is CheckBoxItem selectItem)
            {
                deviceName = selectItem.Value;
            }
        }

        private void CbSouceLan_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CbSouceLan.SelectedItem is LanSuperBean selectItem)
            {
                FromNameSuper = selectItem.Name;
                FromKeySuper = selectItem.Value;
            }
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Cycles 14 → 16 → 18 → 14; any other value also resets to 14. Every existing answer
            // row gets the new size.
            if (FontSizeI == 14)
            {
                FontSizeI = 16;
            }
            else if (FontSizeI == 16)
            {
                FontSizeI = 18;
            }
            else
            {
                FontSizeI = 14;
            }
            foreach (var item in AiAnswerBeans)
            {
                item.FontSize = FontSizeI;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AiRoleWindow aiRoleWindow = new();
            aiRoleWindow.ShowDialog();
        }

        /// <summary>
        /// One button both starts and ends a session; IsStart decides which path runs. The login
        /// check applies to both paths.
        /// </summary>
        private async void brStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //是否登录
            bool isLogin = await OftenUtils.IsLoginAsync();
            if (!isLogin)
            {
                ShowMsg("请先登录");
                return;
            }
            if (!IsStart)
            {
                //余额是否充足
                bool haveMoney = await OftenUtils.IsHaveMoney(4);
                // The argument 4 is passed through to the balance check as it stands.
                if (!haveMoney)
                {
                    ShowMsg("余额不足，请充值");
                    return;
                }
                //获取可是用的设备列表
                List<CheckBoxItem> deviceList;
                // The device list checked matches the capture path InitSuperTranslate will use:
                // input devices for microphone, output devices for loopback.
                if (deviceName.Equals("麦克风"))
                {
                    deviceList = OftenUtils.GetInDeviceList();
                }
                else
                {
                    deviceList = OftenUtils.GetOutDeviceList();
                }
                //可选择设备
                if (deviceList.Count <= 0)
                {
                    ShowMsg("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                // GetToken continues into the recognizer setup and the status-1 billing call.
                await GetToken();
            }
            else
            {
                // Status 3 is the end-of-session billing call; Deduction stops the session before
                // posting it.
                await Deduction(3);
            }
        }

        /// <summary>
        /// 设置开始按钮状态
        /// </summary>
        /// <param name="state"></param>
        private void SetStartState(int state)
        {
            // Wrapped in Dispatcher.Invoke because callers include background billing and timer
            // code.
            Dispatcher.Invoke(() =>
            {
                switch (state)
                {
                    // State 0 is idle: start button enabled, question box disabled, combo boxes
                    // enabled.
                    case 0:
                        StartLoading.Visibility = System.Windows.Visibility.Hidden;
                        TbStart.Visibility = System.Windows.Visibility.Visible;
                        BrStart.IsEnabled = true;
                        TbStart.Text = "开始";
                        BrStart.Background = OftenUtils.GetColorBrush("#7FEEF8F6");
                        TbResult.IsEnabled = false;
                        SetCbState(true);
                        break;
                    // State 1 is waiting: spinner shown, button and combo boxes disabled so a
                    // second click cannot start another session.
                    case 1:
                        StartLoading.Visibility = System.Windows.Visibility.Visible;
                        TbStart.Visibility = System.Windows.Visibility.Hidden;
                        BrStart.IsEnabled = false;
                        TbResult.IsEnabled = false;
                        SetCbState(false);
                        break;
                    // State 2 is running: the button becomes the end button and the question box
                    // is enabled for AI questions.
                    case 2:
                        StartLoading.Visibility = System.Windows.Visibility.Hidden;
                        TbStart.Visibility = System.Windows.Visibility.Visible;
                        BrStart.IsEnabled = true;
                        TbStart.Text = "结束";
                        BrStart.Background = OftenUtils.GetColorBrush("#7FEC7A27");
                        TbResult.IsEnabled = true;
                        SetCbState(false);
                        break;
                }
            });
        }

        /// <summary>
        /// 设置下拉框状态
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetCbState(bool isEnabled)
        {
            CbModel.IsEnabled = isEnabled;
            CbSouce.IsEnabled = isEnabled;
            CbSouceLan.IsEnabled = isEnabled;
        }

        private void ShowMsg(string msg)
        {
            Dispatcher.Invoke(() =>
            {
                OftenUtils.ShowToast(msg);
            });
        }

        /// <summary>
        /// Token错误
        /// </summary>
        private void TokenError()
        {
            // Clearing the token and area means a later session must fetch fresh ones.
            WrToken = "";
            WrArea = "";
            SetStartState(0);
            ShowMsg("网络异常，服务连接失败！");
        }

        /// <summary>
        /// 获取初始Token
        /// </summary>
        /// <returns></returns>
        private async Task GetToken()
        {
            // The loading state is entered before the network call, so failures must return to
            // state 0, which TokenError does.
            SetStartState(1);
            BaseResponse<DefaultKeyBean> response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);
            if (response != null && response.IsSucceed && response.Result != null)
            {
                DefaultKeyBean defaultKeyBean = response.Result;
                if (defaultKeyBean != null)
                {
                    // The key arrives encrypted and is decrypted before it can serve as an
                    // authorization token.
                    WrToken = FentaLia.Utils.Encrypt.DecryptStr(defaultKeyBean.Key);
                    WrArea = defaultKeyBean.Area!;
                    // InitSuperTranslate sets SpeechReco to null on failure, so the check below
                    // skips billing when the recognizer could not be built.
                    InitSuperTranslate();
                    if (SpeechReco != null)
                    {
                        await Deduction(1);
                    }
                }
                else
                {
                    TokenError();
                }
            }
            else
            {
                TokenError();
            }
        }

        /// <summary>
        /// 扣费接口 1开始 2还有余额可继续 3结束
        /// </summary>
        /// <returns></returns>
        public async Task Deduction(int type)
        {
            // For status 3 the session is stopped first, so capture ends even if the billing post
            // then fails.
            if (type is 3)
            {
                //点击结束时设置为等待状态，防止按钮二次点击开启其他会议
                SetStartState(1);
                //发送命令后关闭云
                StopSuperTranslate();
            }
            //开始后调扣费接口
            BaseResponse<string> response = await HttpUtils.BasePost<string>(GetJson(type), HttpUrl.Deduction, true, 30);
            // Status 3 success needs no action because the stop already ran.
            if (response != null && response.IsSucceed)
            {
                //开始会议
                switch (type)
                {
                    case 1:
                        if (response.Result != null)
                        {
                            // Status 1 stores the bill number before StartSuperTranslate, so the
                            // timer's later status-2 calls carry it.
                            BillNumber = response.Result;
                        }
                        StartSuperTranslate();
                        break;
                    case 2:
                        // Status 2 success sets the flag that the timer loop reads to schedule the
                        // next bill nine ticks later.
                        IsSuccess = true;
                        break;
                }
            }
            else
            {
                // Any failure returns the button to idle, including a failed status-3 post after
                // the session was already stopped.
                SetStartState(0);
                if (response != null)
                {
                    if (response.Message != null)
                    {
                        // A token-error message closes the hosting interview window and publishes
                        // a main-window event with MainType 0.
                        if (response.Message == Config.TokenError)
                        {
                            if (type is 2)
                            {
                                StopSuperTranslate();
                            }
                            Dispatcher.Invoke(() => aiInterview?.Close());
                            SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 0 });
                        }
                        else if (response.Message.Contains(Config.NoPoint))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                if (type is 2)
                                {
                                    StopSuperTranslate();
                                }
                                OftenUtils.GoRechare();
                            });
                        }
                    }
                }
                if (type is 1)
                {
                    ShowMsg("开始请求失败，请检查网络是否可用！");
                }
                else if (type is 2)
                {
                    // A failed status-2 bill stops a session that is still marked running, so
                    // recording does not continue unbilled.
                    if (IsStart)
                    {
                        StopSuperTranslate();
                    }
                }
            }
        }
        /// <summary>
        /// Builds the billing request body: the fixed answer type, the status code (1 start, 2
        /// continue, 3 end) and the current bill number.
        /// </summary>
        private string GetJson(int status)
        {
            return new JsonObject
            {
                ["type"] = Config.AnswerNormalType,
                ["status"] = status,
                ["no"] = BillNumber
            }.ToString();
        }

        /// <summary>
        /// 初始化超精翻译
        /// </summary>
        private void InitSuperTranslate()
        {
            // Builds the recognizer but starts nothing; capture and recognition begin in
            // StartSuperTranslate after billing succeeds.
            try
            {
                bool IsMicrophone = deviceName.Equals("麦克风");
                // The token and area come from GetToken; Token_Timer_Tick later replaces the token
                // on the recognizer itself.
                SpeechConfig speechConfig = SpeechConfig.FromAuthorizationToken(WrToken, WrArea);
                speechConfig.SpeechRecognitionLanguage = FromKeySuper;
                AudioConfig audioConfig;
                if (IsMicrophone)
                {
                    audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                }
                else
                {
                    var pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                    audioConfig = AudioConfig.FromStreamInput(pushStream);
                    //获取声音
                    recordCapture = new WasapiLoopbackCapture();
                    recordCapture.WaveFormat = new WaveFormat(16000, 16, 1);
                    recordCapture.DataAvailable += (s, a) =>
                    {
                        // Only BytesRecorded bytes are copied, because the event buffer can be
                        // longer than the data recorded in this callback.
                        byte[] data1 = new byte[a.BytesRecorded];
                        System.Buffer.BlockCopy(a.Buffer, 0, data1, 0, a.BytesRecorded);
                        pushStream.Write(data1);
                    };
                    recordCapture.RecordingStopped += (s, a) =>
                    {
                        // Closing the push stream when capture stops tells the recognizer the
                        // audio has ended.
                        pushStream.Close();
                    };
                }
                SpeechReco = new SpeechRecognizer(speechConfig, audioConfig);
                SpeechReco.Recognizing += Recognizing_Super;
                SpeechReco.Recognized += Recognized_Super;
            }
            catch (Exception ex)
            {
                SpeechReco = null!;
                SetStartState(0);
                OftenUtils.InsertLog("初始化超精时发生异常", ex.ToString());
                // A failure that names the speech core library opens the download window; other
                // failures show their message.
                if (ex.Message.Contains("Speech.core.dll"))
                {
                    DownloadSystemWindow speechWindow = new();
                    speechWindow.ShowDialog();
                }
                else
                {
                    OftenUtils.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Interim hypotheses arrive on a recognizer thread, so the UI update is marshalled through
        /// the dispatcher. The text is stored before the empty check, so an empty hypothesis also
        /// clears the pending text.
        /// </summary>
        private void Recognizing_Super(object sender, SpeechRecognitionEventArgs e)
        {
            string OriginalText = e.Result.Text;
            CenterOriginalText = OriginalText;
            if (string.IsNullOrEmpty(OriginalText))
            {
                return;
            }
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, false);
            });
        }

        /// <summary>
        /// Final results update the same row as the interim ones; pending text is cleared only
        /// after the row has been finalized.
        /// </summary>
        private void Recognized_Super(object? sender, SpeechRecognitionEventArgs e)
        {
            string OriginalText = e.Result.Text;
            if (string.IsNullOrEmpty(OriginalText))
            {
                return;
            }
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, true);
                CenterOriginalText = "";
            });
        }

        private async Task AddData(string OriginalText, bool isLast)
        {
            // The row with the current TranslationId is updated in place. For example, interim
            // "hel" then "hello" both rewrite row 1, and the final "hello." rewrites it again and
            // moves the id to 2.
            TranslateTextBean? textBeanI = TranslateTextBeans.FirstOrDefault(i => i.Id == TranslationId);
            if (textBeanI != null)
            {
                textBeanI.OriginalText = OriginalText;
            }
            else
            {
                // A missing row is created with the given text and an empty second text column.
                Brush textColor = OftenUtils.GetColorBrush(1);
                TranslateTextBeans.Add(new TranslateTextBean(TranslationId, OriginalText, "", 14, 14, textColor, textColor, true, true));
            }
            Dispatcher.Invoke(() =>
            {
                if (LvContent.Items.Count > 0)
                {
                    LvContent.ScrollIntoView(LvContent.Items[LvContent.Items.Count - 1]);
                }
            });
            if (isLast)
            {
                // Finalization saves the phrase as a history line under the session's CreateTime.
                // It also appends the phrase to TbResult, which collects the text for the AI
                // question.
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                TranslationId++;
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, OriginalText, "");
                Dispatcher.Invoke(() =>
                {
                    TbResult.AppendText(OriginalText + "\n");
                    TbResult.ScrollToEnd();
                });
            }
        }

        /// <summary>
        /// Saves the unfinished interim phrase, if any, when a session stops, then clears it so it
        /// cannot be saved twice.
        /// </summary>
        private async Task AddCenterData()
        {
            if (!string.IsNullOrEmpty(CenterOriginalText)) {
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, CenterOriginalText, "");
                CenterOriginalText = "";
            }
        }

        /// <summary>
        /// 写入历史记录
        /// </summary>
        /// <returns></returns>
        private async Task AddHistory()
        {
            // Duration is written as seconds with an "s" suffix, such as "42s".
            string timeStr = $"{TimeCount}s";
            try
            {
                // Updates the session record keyed by CreateTime with duration, end time, wav path
                // and a title. It runs at each bill and at stop, so the record stays current
                // during a long session.
                await HistoryManager.Instance.UpdateData(CreateTime, timeStr, DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, $"{Contants.AnswerSuper}(普通){DateTime.Now.ToString("yyyyMMddHHmmss")}", Config.AnswerType);
            }
            catch (Exception ex)
            {
                // Failures are logged and not thrown, so billing and stopping continue.
                OftenUtils.InsertLog("插入历史记录失败", ex.ToString());
            }
        }

        /// <summary>
        /// 创建更新Token定时器
        /// </summary>
        private void StartTokenTimer()
        {
            // A DispatcherTimer raises Tick on the UI thread, so the refresh handler can touch the
            // recognizer and the UI directly.
            TokenTimer = new System.Windows.Threading.DispatcherTimer();
            TokenTimer.Interval = TimeSpan.FromMinutes(8);
            TokenTimer.Tick += Token_Timer_Tick!;
            TokenTimer.Start();
        }

        /// <summary>
        /// 关闭Token定时器
        /// </summary>
        private void StopTokenTimer()
        {
            if (TokenTimer != null)
            {
                TokenTimer.Stop();
                // The handler is detached before the timer is dropped, so a stopped session
                // receives no further refreshes.
                TokenTimer.Tick -= Token_Timer_Tick!;
                TokenTimer = null!;
            }
        }

        /// <summary>
        /// 更新Token定时器执行
        /// </summary>
        private async void Token_Timer_Tick(object? sender, EventArgs e)
        {
            BaseResponse<DefaultKeyBean> response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);
            if (response != null && response.IsSucceed && response.Result != null)
            {
                DefaultKeyBean defaultKeyBean = response.Result;
                if (defaultKeyBean != null)
                {
                    // The new token is also written to the running recognizer so recognition
                    // continues past the old token's lifetime.
                    WrToken = FentaLia.Utils.Encrypt.DecryptStr(defaultKeyBean.Key);
                    WrArea = defaultKeyBean.Area!;
                    if (SpeechReco != null)
                    {
                        SpeechReco.AuthorizationToken = WrToken;
                    }
                }
                else
                {
                    // A failed refresh resets the UI and ends the session with a status-3 bill.
                    TokenError();
                    await Deduction(3);
                }
            }
            else
            {
                TokenError();
                await Deduction(3);
            }
        }

        /// <summary>
        /// 计时器
        /// </summary>
        private void StartTimer()
        {
            // Ticks roughly once a second on a pool thread, adding the wait for each awaited
            // history and billing call.
            TimeCts = new CancellationTokenSource();
            Task.Run(async () =>
            {
                // count is local and never resets, so it equals 10 only once. Billing at tick 10
                // sets IsSuccess; ticks 11 to 19 then raise WaitTimes to 9, and tick 19 bills
                // again. The pattern repeats every nine ticks while billing keeps succeeding.
                int count = 0;
                WaitTimes = 0;
                IsSuccess = false;
                while (!TimeCts.Token.IsCancellationRequested)
                {
                    count += 1;
                    TimeCount += 1;
                    Dispatcher.Invoke(() =>
                    {
                        // TimeCount is a field and AddHistory reports it as the session duration.
                        TbTime.Text = $"{TimeCount}s";
                    });
                    if (count == 10)
                    {
                        await AddHistory();
                        await Deduction(2);
                    }
                    else if (IsSuccess)
                    {
                        WaitTimes++;
                        if (WaitTimes == 9)
                        {
                            WaitTimes = 0;
                            IsSuccess = false;
                            await AddHistory();
                            await Deduction(2);
                        }
                    }
                    // Cancelling the token makes this delay throw, which ends the loop even in the
                    // middle of a wait.
                    await Task.Delay(1000, TimeCts.Token);
                }
            }, TimeCts.Token);
        }

        /// <summary>
        /// 关闭计时器
        /// </summary>
        private void StopTimer() {
            TimeCts?.Cancel();
            TimeCts?.Dispose();
            TimeCts = null!;
        }

        /// <summary>
        /// 音频出现错误后进行错误处理
        /// </summary>
        private async void AudioError()
        {
            // Posts the end status directly instead of through Deduction(3), then stops the
            // session on the UI thread.
            await HttpUtils.BasePost<string>(GetJson(3), HttpUrl.Deduction, true, 30);
            Dispatcher.Invoke(StopSuperTranslate);
            SetStartState(0);
        }

        /// <summary>
        /// 开启超精翻译
        /// </summary>
        private async void StartSuperTranslate()
        {
            // Session state is reset here; CreateTime keys both the wav file name and every
            // history write of this session.
            TimeCount = 0;
            TranslateTextBeans.Clear();
            TranslationId = 1;
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The file name is the configured folder plus the 14-digit CreateTime and
            // "_Record.wav".
            AudioFilePath = $"{Config.AudioFilePath}{CreateTime}_Record.wav";
            if (deviceName.Equals("麦克风"))
            {
                // The microphone path records the file at 16 kHz mono; the recognizer reads the
                // default microphone on its own.
                microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);
                microphoneRecorder.RecordingError += (s, ex) =>
                {
                    ShowMsg("录音出现错误：" + ex.Message);
                    AudioError();
                };
                microphoneRecorder?.Start();
            }
            else
            {
                // The loopback path runs two captures: audioRecorder writes the file while
                // recordCapture feeds the recognizer's push stream.
                audioRecorder = new AudioRecorder(AudioFilePath!);
                audioRecorder.RecordingError += (s, ex) =>
                {
                    ShowMsg("录音出现错误：" + ex.Message);
                    AudioError();
                };
                audioRecorder?.Start();
                recordCapture?.StartRecording();
            }
            // Timers start before recognition, so TimeCount includes any delay in starting the
            // recognizer.
            StartTimer();
            StartTokenTimer();
            if (SpeechReco != null)
            {
                await SpeechReco.StartContinuousRecognitionAsync();
            }
            // The running flag and the end button appear only after recognition has started.
            IsStart = true;
            SetStartState(2);
        }

        /// <summary>
        /// 关闭超精翻译
        /// </summary>
        private async void StopSuperTranslate()
        {
            // The branch tests the current deviceName; the combo boxes are disabled while running,
            // so it still matches the start path.
            if (deviceName.Equals("麦克风"))
            {
                microphoneRecorder?.Stop();
            }
            else
            {
                audioRecorder?.Stop();
                recordCapture?.StopRecording();
                // Dropping the capture makes the next InitSuperTranslate create a new one.
                recordCapture = null!;
            }
            StopTimer();
            StopTokenTimer();
            if (SpeechReco != null)
            {
                // Recognition is stopped before the pending interim text is saved, so no late
                // event can replace it.
                await SpeechReco.StopContinuousRecognitionAsync();
            }
            await AddCenterData();
            await AddHistory();
            // Clearing IsStart last lets the window close only after the history has been written.
            IsStart = false;
            SetStartState(0);
        }

        /// <summary>
        /// Ai模式更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbModel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CbModel.SelectedItem is CheckBoxItem selectItem)
            {
                // Only this value switches the host to its other view; other values are ignored
                // here.
                if (selectItem.Value.ToString().Equals("同传模式"))
                {
                    aiInterview?.SetView(true);
                }
            }
        }

        /// <summary>
        /// 初始化Ai界面
        /// </summary>
        private void SetDefaultAnswer(bool IsSuccess)
        {
            // The parameter, not the billing field of the same name, decides whether the failure
            // toast is shown.
            Dispatcher.Invoke(() =>
            {
                AnswerLoading.Visibility = System.Windows.Visibility.Hidden;
                TbAnswer.Visibility = System.Windows.Visibility.Visible;
                TbAnswer.IsEnabled = true;
                CbModel.IsEnabled = true;
                BdFont.IsEnabled = true;
                if (IsSuccess is false)
                {
                    OftenUtils.ShowToast("回答失败，请稍候再试");
                }
            });
        }

        /// <summary>
        /// 获取Ai的回答
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // The accumulated finalized phrases form the question; the box is cleared so the next
            // question starts empty.
            string question = TbResult.Text;
            if (string.IsNullOrEmpty(question))
            {
                return;
            }
            AnswerLoading.Visibility = System.Windows.Visibility.Visible;
            TbAnswer.Visibility = System.Windows.Visibility.Hidden;
            TbAnswer.IsEnabled = false;
            TbResult.Text = "";
            BdFont.IsEnabled = false;
            string url = HttpUrl.NewHttpURL + HttpUrl.AiAnswer;
            // The role comes from saved settings and is empty when none is stored.
            string role = Settings.Default.AiRole ?? "";
            var content = new StringContent(
                new JsonObject
                {
                    ["txt"] = question,
                    ["trans_language"] = "",
                    ["original_language"] = FromNameSuper,
                    ["role"] = role,
                }.ToString(), System.Text.Encoding.UTF8, "application/json");
            //创建请求
            using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            //添加Header
            request.Headers.Add("Platform", OftenUtils.GetPlatform());
            string version = SettingTagUtils.GetKeyValue(Config.Version);
            request.Headers.Add("Version", version);
            string token = await OftenUtils.GetTokenAsync();
            request.Headers.Add("Authorization", token);
            // ResponseHeadersRead lets the body be read line by line as the answer streams in.
            using var _client = new HttpClient();
            try
            {
                using HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                if (response.IsSuccessStatusCode)
                {
                    using Stream stream = await response.Content.ReadAsStreamAsync();
                    using StreamReader reader = new(stream);
                    // Old answers are cleared only after a success status, so a failed request
                    // leaves the previous answer visible.
                    AiAnswerBeans.Clear();
                    AiAnswerId = 1;
                    try
                    {
                        while (await reader.ReadLineAsync() is string line)
                        {
                            // A "data:" prefix is stripped so the rest of the line can be parsed
                            // as JSON.
                            if (line.StartsWith("data:"))
                            {
                                line = line.Substring(5, line.Length - 5).Trim();
                            }
                            // An empty line deserializes to null and is skipped; a line that is
                            // not JSON throws and is logged as a failed answer.
                            var dataBean = Newtonsoft.Json.JsonConvert.DeserializeObject<FentaLia.HttpUtis.NewResponse<AiAnswer>>(line);
                            if (dataBean != null)
                            {
                                if (dataBean.Code == 0 && dataBean.Data != null)
                                {
                                    AiAnswer? result = dataBean.Data;
                                    AiAnswerBean? answerBeanI = AiAnswerBeans.FirstOrDefault(i => i.Id == AiAnswerId);
                                    if (answerBeanI != null)
                                    {
                                        if (!string.IsNullOrEmpty(result.Content))
                                        {
                                            // The "@@" marker is never appended; it advances to a
                                            // new row only when the current id is even, and with
                                            // an odd id it is dropped.
                                            if (result.Content.Equals("@@"))
                                            {
                                                if (AiAnswerId % 2 == 0)
                                                {
                                                    AiAnswerId++;
                                                }
                                            }
                                            else
                                            {
                                                answerBeanI.OriginalText += result.Content;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When no row exists for the current id, a row is created
                                        // from this chunk's content.
                                        AiAnswerBeans.Add(new AiAnswerBean(AiAnswerId, result.Content, "", FontSizeI, true, true));
                                    }
                                }
                                else
                                {
                                    //会话结束
                                    if (string.IsNullOrEmpty(dataBean.Msg))
                                    {
                                        // A nonzero code or missing data ends the stream, showing
                                        // the server's message when one is given.
                                        break;
                                    }
                                    else
                                    {
                                        OftenUtils.ShowToast(dataBean.Msg);
                                        break;
                                    }
                                }
                            }
                        }
                        // Success restores the answer controls, which also re-enables the mode
                        // combo box.
                        SetDefaultAnswer(true);
                    }
                    catch (Exception ex)
                    {
                        OftenUtils.InsertLog("AI回答发生异常", ex.ToString());
                        SetDefaultAnswer(false);
                    }
                }
                else
                {
                    OftenUtils.InsertLog("AI回答失败", response.StatusCode.ToString());
                    SetDefaultAnswer(false);
                }
            }
            catch (Exception ex)
            {
                OftenUtils.InsertLog("发送AI问题发生异常", ex.ToString());
                SetDefaultAnswer(false);
            }
        }
    }
}
