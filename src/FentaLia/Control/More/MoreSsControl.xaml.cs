/*
 * Sets up and launches one of two speech translation functions, chosen by FunctionType 16 or 17.
 * The constructor selects the microphone device and loads the stored or default language pair into
 * the from/to combos. The selection handlers keep the name/key/change-value fields and VoiceKey in
 * step. On start, the code checks login, the usage allowance and microphone availability.
 * GoFunction then stores the language JSON and voice key under function-specific AppStorage keys,
 * checks speech readiness, opens SpeakWindow as the application's main window and publishes
 * EventMain.
 */
using FentaLia.WindowXaml;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using FentaLia.Utils;
using System.Windows.Controls;
using System.Windows.Input;
using SOLVODEX_MEET.Utils;
using WpfAppTest.Model;
using FentaLia.Model;

namespace FentaLia.Control.More
{
    public partial class MoreSsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Values 16 and 17 each pick a display name, AppStorage keys and a SpeakWindow argument;
        /// any other value leaves FunctionName empty and makes GoFunction do nothing.
        /// </summary>
        private readonly int FunctionType;

        private string FunctionName = "";

        public MoreSsControl(int FunctionType)
        {
            InitializeComponent();
            this.FunctionType = FunctionType;

            // IsMic starts true, so each construction selects the microphone and writes
            // DeviceIsMic = true to storage.
            InitDevice(IsMic);

            InitModel();
        }

        private void InitModel()
        {
            // The saved language pair for this function; when none exists, the pair defaults to
            // en-US as source and zh-Hans as target.
            var lanRecord = UserUtils.GetLanRecord(FunctionType);


            if (FunctionType == 16)
            {
                FunctionName = "直播翻译";
            }
            else if (FunctionType == 17)
            {
                FunctionName = "耳机翻译";
            }


            //语种
            CbFrom.ItemsSource = DataUtils.GetSuperFromList();
            // ItemsSource and SelectedValuePath are set before SelectedValue so the stored keys
            // can be matched against each item's Value; a key missing from the list leaves nothing
            // selected.
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";

            CbTo.ItemsSource = DataUtils.GetSuperToList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";

            if (lanRecord != null)
            {
                FromKey = lanRecord.FromKey;
                ToKey = lanRecord.ToKey;
            }
            else
            {
                FromKey = "en-US";
                ToKey = "zh-Hans";
            }


            TbFunctionName.Text = FunctionName;
            // FromName, FromTkey, ToName and ToTkey are filled only by the two SelectionChanged
            // handlers from the selected items, so they stay empty until a selection change
            // reaches those handlers.
            CbFrom.SelectedValue = FromKey;
            CbTo.SelectedValue = ToKey;
        }

        private void SetVoice()
        {
            // The voice list depends on the target language key, and the first voice is
            // preselected.
            CbVoice.ItemsSource = DataUtils.GetVoiceList(ToKey);
            CbVoice.SelectedValuePath = "Value";
            CbVoice.DisplayMemberPath = "Name";

            CbVoice.SelectedIndex = 0;
        }

        private void CbFrom_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem can be null while the list or selection is being reset, so the fields
            // are updated only for a real item.
            LanSuperBean data = (LanSuperBean)CbFrom.SelectedItem;
            if (data != null)
            {
                FromName = data.Name;
                FromKey = data.Value;
                FromTkey = data.ChangeValue;
            }
        }

        private void CbTo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            LanSuperBean data = (LanSuperBean)CbTo.SelectedItem;
            if (data != null)
            {
                ToName = data.Name;
                ToKey = data.Value;
                ToTkey = data.ChangeValue;

                // Every target change rebuilds the voice list, which through
                // CbVoice_SelectionChanged also resets VoiceKey.
                SetVoice();
            }
        }

        private void CbVoice_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CheckBoxItem data = (CheckBoxItem)CbVoice.SelectedItem;
            if (data != null)
            {
                VoiceKey = data.Value;
            }
        }

        #region 语种切换
        /// <summary>
        /// Name is shown to the user, Key matches the combos' SelectedValue, and Tkey holds the
        /// item's ChangeValue used by the swap.
        /// </summary>
        private string FromName = "";
        private string FromKey = "";
        private string ToName = "";
        private string ToKey = "";

        private string FromTkey = "";
        private string ToTkey = "";

        /// <summary>
        /// Swaps source and target by crossing each side's key with the other side's change value.
        /// With From (key A, change A2) and To (key B, change B2), From becomes key B2 and To
        /// becomes key A2. All four values must be non-empty or a tip is shown instead. Setting the
        /// combos afterwards lets the handlers refresh the names and change values from the matched
        /// items.
        /// </summary>
        private void IgChange_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (string.IsNullOrEmpty(FromKey) || string.IsNullOrEmpty(FromTkey) || string.IsNullOrEmpty(ToKey) || string.IsNullOrEmpty(ToTkey))
            {
                OftenUtlis.ShowTips("暂不支持该语言的快捷切换，请手动切换");
                return;
            }

            string f = FromKey;
            string ft = FromTkey;

            string t = ToKey;
            string tt = ToTkey;

            FromKey = tt;
            FromTkey = t;

            ToKey = ft;
            ToTkey = f;

            CbFrom.SelectedValue = FromKey;
            CbTo.SelectedValue = ToKey;
        }
        #endregion

        #region 设备切换
        /// <summary>
        /// The chosen input device; it is read when starting and is passed to the speech readiness
        /// check.
        /// </summary>
        private bool IsMic = true;

        /// <summary>
        /// Switches the two tag icons from the image folder under the app directory, styles the mic
        /// and system borders opposite to each other, and persists the choice as DeviceIsMic.
        /// </summary>
        private void InitDevice(bool isMic)
        {
            IsMic = isMic;
            if (isMic)
            {
                IgMicTag.Source = OftenUtlis.GetImageSource(System.AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mic_true.png");
                IgSystemTag.Source = OftenUtlis.GetImageSource(System.AppDomain.CurrentDomain.BaseDirectory + "/image/icon_system_false.png");
            }
            else
            {
                IgMicTag.Source = OftenUtlis.GetImageSource(System.AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mic_false.png");
                IgSystemTag.Source = OftenUtlis.GetImageSource(System.AppDomain.CurrentDomain.BaseDirectory + "/image/icon_system_true.png");
            }


            SetBrBg(isMic, BrMic, TbMic, TbMicDesc, IgMic);
            SetBrBg(!isMic, BrSystem, TbSystem, TbSystemDesc, IgSystem);

            AppStorage.Instance.Put<bool>("DeviceIsMic", isMic);
        }

        /// <summary>
        /// Same selected and unselected palette as the payment borders: tint with no border versus
        /// grey 1px border, with the image Visible or Hidden.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, System.Windows.Controls.TextBlock textBlock, System.Windows.Controls.TextBlock textBlockDesc, System.Windows.Controls.Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                border.BorderBrush = null;
                border.BorderThickness = new System.Windows.Thickness(0);

                textBlock.Foreground = OftenUtlis.ColorToBrush("#63B893");
                textBlockDesc.Foreground = OftenUtlis.ColorToBrush("#63B893");

                image.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new System.Windows.Thickness(1);

                textBlock.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                textBlockDesc.Foreground = OftenUtlis.ColorToBrush("#E6000000");

                image.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void BrSystem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void BrMic_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitDevice(true);
        }



        #endregion


        #region 下方
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sharing is not started here; the tip asks the user to begin interpretation first.
            OftenUtlis.ShowTips("请开始同传后启动分享");
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
             new SetFontWindow().ShowDialog();
        }
        #endregion

        //开始翻译
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //先判断登录
            if (!UserUtils.IsLogin())
            {
                // Login is checked before the usage allowance or any device checks.
                OftenUtlis.ShowTips("请登录后再使用");
                return;
            }

            //语言
            LanRecordBean lanRecordBean = new(FromName, FromKey, ToName, ToKey, FunctionName, FunctionType);
            // The record captures the current names, keys and function, and is serialized before
            // any device checks.
            var lanJson = Newtonsoft.Json.JsonConvert.SerializeObject(lanRecordBean, JsonUtil.Settings);

            if (OftenUtlis.IsCanUse(FunctionType))
            {
                if (IsMic)
                {
                    bool isCan = await DeviceCheckUtils.IsMicAvailable();
                    if (isCan)
                        GoFunction(lanJson);
                    else
                        OftenUtlis.ShowTips("当前默认麦克风不可用，请切换后再使用");
                }
            }
            else
            {
                // The extra arguments give the tip a "充值" action.
                OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
            }

        }


        #region 判断功能

        /// <summary>
        /// Dispatches on FunctionType; values other than 16 and 17 are ignored.
        /// </summary>
        private void GoFunction(string lanJson)
        {
            if (FunctionType == 16)
            {
                GoLive(lanJson);
            }
            else if (FunctionType == 17)
            {
                GoHeadset(lanJson);
            }
        }

        /// <summary>
        /// Empty until a voice is selected in CbVoice.
        /// </summary>
        private string VoiceKey = "";

        //直播
        private void GoLive(string lanJson)
        {
            // The language and voice are stored before the readiness check, so they persist even
            // when launch stops below.
            AppStorage.Instance.Put<string>("LanRecordLive", lanJson);
            AppStorage.Instance.Put<string>("VoiceKeyLive", VoiceKey);


            // Only the two known failure messages get a response, installing the runtime or
            // showing a driver tip; any other failure returns silently.
            bool isCanUse = DeviceCheckUtils.IsCanUseSpeech(IsMic, out string msg);
            if (!isCanUse)
            {
                if (msg.Equals("初始化失败，缺少环境"))
                {
                    DeviceCheckUtils.InstallVc();
                }
                else if (msg.Equals("初始化失败，未知错误"))
                {
                    OftenUtlis.ShowTips("检查设备管理器里驱动是否正常或更换设备");
                }
                return;
            }

#pragma warning disable CS8602 // 解引用可能出现空引用。
            SpeakWindow speakWindow = new(16);
#pragma warning restore CS8602 // 解引用可能出现空引用。
            speakWindow.Show();
            // Making SpeakWindow the main window and publishing EventMain with IsSend true and
            // MainType 0 follows the window's creation.
            System.Windows.Application.Current.MainWindow = speakWindow;
            SimpleEventBus.Publish(new EventMain
            {
                IsSend = true,
                MainType = 0
            });
        }

        //耳机
        private void GoHeadset(string lanJson)
        {
            // Same flow as GoLive, but it uses the headset-specific storage keys.
            AppStorage.Instance.Put<string>("LanRecordHeadset", lanJson);
            AppStorage.Instance.Put<string>("VoiceKeyHeadset", VoiceKey);

            bool isCanUse = DeviceCheckUtils.IsCanUseSpeech(IsMic, out string msg);
            if (!isCanUse)
            {
                if (msg.Equals("初始化失败，缺少环境"))
                {
                    DeviceCheckUtils.InstallVc();
                }
                else if (msg.Equals("初始化失败，未知错误"))
                {
                    OftenUtlis.ShowTips("检查设备管理器里驱动是否正常或更换设备");
                }
                return;
            }

#pragma warning disable CS8602 // 解引用可能出现空引用。
            // 17 opens the headset variant of SpeakWindow, matching the keys stored above.
            SpeakWindow speakWindow = new(17);
#pragma warning restore CS8602 // 解引用可能出现空引用。
            speakWindow.Show();
            System.Windows.Application.Current.MainWindow = speakWindow;
            SimpleEventBus.Publish(new EventMain
            {
                IsSend = true,
                MainType = 0
            });
        }
        #endregion
    }
}
