/*
 * Replays a recorded session. A MediaPlayer plays the file at audioPath, and a 100 ms
 * DispatcherTimer keeps a millisecond slider and a time label in step with it. The session's text
 * records are loaded by keyId and shown either as two side-by-side lists or as one combined text
 * block, depending on type. The isStart flag tracks play and pause, and the timer resets it when
 * playback reaches the end. The AI summary button checks several conditions in turn before opening
 * AiWindow with the loaded records. OnClosed stops the player and timer and detaches both
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System.Collections.ObjectModel;
using WpfAppTest.Model;
using WpfAppTest.Common;

namespace WpfAppTest
{
    /// <summary>
    /// HistoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryWindow : System.Windows.Window
    {
        private readonly string audioPath;
        private MediaPlayer mediaPlayer;
        private DispatcherTimer timer;
        /// <summary>
        /// True while playing; the start button toggles it, and Timer_Tick clears it when playback
        /// nears the end.
        /// </summary>
        private bool isStart; // 是否开启
        /// <summary>
        /// Stays null until InitData's background load finishes, so the null check in
        /// ToggleButton_Click covers both a load in progress and no data.
        /// </summary>
        private List<HistoryListBean> historyListBeans;
        private readonly string keyId;
        private readonly int type;

        /// <summary>
        /// The left list holds original text and the right list holds translations, used only in
        /// the double layout.
        /// </summary>
        private readonly ObservableCollection<TranslateTextBean> LeftTranslateTextBeans = new ObservableCollection<TranslateTextBean>();
        private readonly ObservableCollection<TranslateTextBean> RightTranslateTextBeans = new ObservableCollection<TranslateTextBean>();
         
        public HistoryWindow(int type, string keyId, string audioPath)
        {
            InitializeComponent();
            this.type = type;
            this.keyId = keyId;
            this.audioPath = audioPath;
            LvLeftContent.ItemsSource = LeftTranslateTextBeans;
            LvRightContent.ItemsSource = RightTranslateTextBeans;
            // The player is set up before the asynchronous data load starts; both run from the
            // constructor.
            InitMediaPlayer();
            InitData();
        }
        /**
         * 初始化媒体控制器
         * 
         */
        private void InitMediaPlayer()
        {
            // 初始化 MediaPlayer 控件
            mediaPlayer = new MediaPlayer();
            if (mediaPlayer.Source == null)
            {
                // new Uri needs audioPath to be an absolute URI, such as a full file path, or it
                // throws. Open is asynchronous, so the duration is only known once MediaOpened
                // fires.
                mediaPlayer.Open(new Uri(audioPath));
                mediaPlayer.MediaOpened += MediaPlayer_MediaOpened;
            }
            // 初始化计时器
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            // Ticks only begin after the start button calls timer.Start.
            timer.Tick += Timer_Tick;
        }

        /**
        * 计时器
        * 
        */
        private void Timer_Tick(object sender, EventArgs e)
        {
            // HasTimeSpan is false until the media has opened, so early ticks do nothing.
            if (mediaPlayer.NaturalDuration.HasTimeSpan) // 判断媒体是否有时长
            {
                // 更新时间
                TbTime.Text = FormatTime(mediaPlayer.Position);
                // The slider is in milliseconds, matching the Maximum set in
                // MediaPlayer_MediaOpened. Setting Value here raises ValueChanged, but that
                // handler seeks only during a user drag.
                ProgressSlider.Value = mediaPlayer.Position.TotalMilliseconds; // 拖拽进度条进度
                double timeDiff = Math.Abs(mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds - mediaPlayer.Position.TotalMilliseconds);
                // Playback is treated as finished within 500 ms of the end. For example, a 60,000
                // ms duration at position 59,600 gives 400, which triggers the reset: Stop rewinds
                // the player, and isStart false makes the next click play from the start.
                if (timeDiff < 500) // 多了0.5秒的数据
                {
                    timer.Stop();
                    mediaPlayer.Stop();
                    ProgressSlider.Value = 0;
                    IgStart.Visibility = Visibility.Visible;
                    IgPause.Visibility = Visibility.Collapsed;
                    TbTime.Text = FormatTime(TimeSpan.Zero);
                    isStart = false;
                }
            }
        }

        /**
        * 音频媒体初始化控制返回音频的长度
        * 
        */
        private void MediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            if (mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                // This text is later passed to AiWindow as the total time.
                TbTotalTime.Text = FormatTime(mediaPlayer.NaturalDuration.TimeSpan);

                ProgressSlider.Maximum = mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
                ProgressSlider.Value = mediaPlayer.Position.TotalMilliseconds;
            }
            else
            {
                TbTotalTime.Text = "00:00:00";
            }
        }

        /**
         * 时间格式化
         * 
         */
        private string FormatTime(TimeSpan time)
        {
            // hh is the hours component only (0–23), so whole days are dropped; 25 hours shows as
            // 01:00:00.
            return time.ToString(@"hh\:mm\:ss");
        }

        /**
         * 点击开始按钮
         * 
         */
        private void BrStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isStart)
            {
                mediaPlayer.Pause();
                IgStart.Visibility = Visibility.Visible;
                IgPause.Visibility = Visibility.Collapsed;
                timer.Stop();
                isStart = false;
            }
            else
            {
                mediaPlayer.Play();
                IgStart.Visibility = Visibility.Collapsed;
                IgPause.Visibility = Visibility.Visible;
                timer.Start();
                isStart = true;
            }
        }
        private void ProgressSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // IsMouseCaptureWithin is true only while the user holds the thumb, so timer-driven
            // value changes do not feed back into a seek.
            if (ProgressSlider.IsMouseCaptureWithin)
            {
                mediaPlayer.Position = TimeSpan.FromMilliseconds(ProgressSlider.Value);
            }
        }

        private async void InitData()
        {
            await Task.Run(() =>
            {
                historyListBeans = HistoryListManager.Instance.GetData(keyId);
            });

            // When there are no records, both views keep whatever visibility the XAML gives them.
            if (historyListBeans != null && historyListBeans.Count > 0)
            {
                if(type == Config.DoubleType)
                {
                    LeftTranslateTextBeans.Clear();
                    RightTranslateTextBeans.Clear();
                    foreach (HistoryListBean item in historyListBeans)
                    {
                        // A record with original text goes only to the left list, even if it also
                        // has a translation; only records without original text reach the right
                        // list.
                        if (!string.IsNullOrEmpty(item.OriginalText))
                        {
                            LeftTranslateTextBeans.Add(new TranslateTextBean(item.OriginalText, "", 14, 14, OftenUtils.GetColorBrush(6), OftenUtils.GetColorBrush(6), true,true)); // 原文
                        }
                        else if (!string.IsNullOrEmpty(item.TranslateText))
                        {
                            RightTranslateTextBeans.Add(new TranslateTextBean("", item.TranslateText, 14, 14, OftenUtils.GetColorBrush(6), OftenUtils.GetColorBrush(6), true, true)); // 译文
                        }
                    }
                    SvNomal.Visibility = Visibility.Collapsed;
                    GdDouble.Visibility = Visibility.Visible;
                }else
                {
                    // Each record contributes its original text followed by its translation, with
                    // a blank line between records. For example, ("A","") and ("B","b") give
                    // "A\r\rB\rb\r\r".
                    string result = "";
                    foreach (HistoryListBean item in historyListBeans)
                    {
                        if (string.IsNullOrEmpty(item.TranslateText))
                        {
                            result += item.OriginalText+ "\r\r";
                        }else
                        {
                            result += item.OriginalText + "\r"+ item.TranslateText+ "\r\r";
                        }
                    }
                    tbText.Text = result;
                    SvNomal.Visibility = Visibility.Visible;
                    GdDouble.Visibility = Visibility.Collapsed;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // 停止并释放资源
            mediaPlayer.Stop();
            mediaPlayer.Close();
            timer.Stop();
            // Handlers are detached after the player is closed, so no late MediaOpened or Tick
            // reaches a closed window.
            mediaPlayer.MediaOpened -= MediaPlayer_MediaOpened;
            timer.Tick -= Timer_Tick;
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order: login, balance, layout type, then records. Each
            // failure shows a toast and returns.
            bool isLogin = await OftenUtils.IsLoginAsync();
            if (!isLogin)
            {
                OftenUtils.ShowToast("请先登录");
                return;
            }
            bool isHaveMoney = await OftenUtils.IsHaveMoney(6);
            if(!isHaveMoney)
            {
                OftenUtils.ShowToast("余额不足，请充值");
                return;
            }
            if (type == Config.DoubleType)
            {
                OftenUtils.ShowToast("该功能记录暂不支持AI总结");
                return;
            }
            if(historyListBeans != null && historyListBeans.Count > 0) {
               // Takes whatever the label currently shows, which is "00:00:00" when the media
               // reported no duration.
               var totalTime= TbTotalTime.Text;
                new FentaLia.window.AiWindow(keyId,totalTime, historyListBeans).ShowDialog();
            }
            else
            {
                OftenUtils.ShowToast("该记录为空，无法使用ai总结");
            }
                
        }
    }
}
