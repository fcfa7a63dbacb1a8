/*
 * Lets the user set a source and target language for each of two speakers, choose between two
 * translation modes, and start a two-speaker meeting. The constructor fills the fields from saved
 * TwoSetBean JSON, binds four combo boxes to the language lists and restores the saved mode. After
 * that, the combo handlers and swap icons keep each side's name, key and counterpart-key fields
 * current. The start handler checks the keys for Pro mode, writes both sides' settings back to
 * AppStorage, then checks login, balance and audio devices before opening TwoMeetWindow. The
 * fields are the state shared by all handlers.
 */
using FentaLia.Utils;
using FentaLia.Model;
using FentaLia.WindowXaml;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SOLVODEX_MEET.Utils;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace FentaLia.Control.Meeting
{
    /// <summary>
    /// DoubleMeetControl.xaml 的交互逻辑
    /// </summary>
    public partial class DoubleMeetControl : UserControl
    {
        /// <summary>
        /// Speaker name for the local side, taken from the saved settings; it stays empty until a
        /// saved TwoSetBean supplies one.
        /// </summary>
        private string mineName = "";
        /// <summary>
        /// Local side settings. Each language has a Name for display, a Key that is stored and
        /// matched against combo SelectedValue, and a Tkey that holds the same language in the
        /// other code style for the swap handler. Source keys use region codes such as zh-CN;
        /// target keys use short codes such as en.
        /// </summary>
        private string fromNameMine = "简体中文";
        private string fromKeyMine = "zh-CN";
        private string fromTkeyMine = "zh-Hans";

        private string toNameMine = "英语（美国）";

        private string toKeyMine = "en";
        private string toTkeyMine = "en-US";

        /// <summary>
        /// The other side starts as the mirror of the local defaults, with English as source and
        /// Simplified Chinese as target.
        /// </summary>
        private string otherName = "";
        private string fromNameOther = "英语（美国）";
        private string fromKeyOther = "en-US";
        private string fromTkeyOther = "en";

        private string toNameOther = "简体中文";
        private string toKeyOther = "zh-Hans";

        private string toTkeyOther = "zh-CN";

        /// <summary>
        /// Saved settings for each side. When a bean is null, the start handler creates a fresh
        /// one.
        /// </summary>
        private TwoSetBean? mineTwoSetBean;
        private TwoSetBean? otherTwoSetBean;

        /// <summary>
        /// When true, the system-audio card is selected; when false, the microphone card. The value
        /// is saved under "TwoMeetProModel".
        /// </summary>
        private bool IsPro;

        /// <summary>
        /// Keys accepted in Pro mode. Both source keys must be in FromKeyList and both target keys
        /// in ToKeyList, or starting is refused.
        /// </summary>
        private List<string> FromKeyList = new List<string> { "zh-CN", "en-US", "en-GB", "ja-JP", "fr-FR", "ru-RU", "ko-KR", "de-DE" };
        private List<string> ToKeyList = new List<string> { "zh-Hans", "en", "ja", "fr", "ru", "ko", "de" };

        public DoubleMeetControl()
        {
            // Must run before InitModel, which sets properties on the named combo boxes.
            InitializeComponent();
            InitModel();
            // Defaults to Pro mode when nothing has been stored.
            IsPro = AppStorage.Instance.Get<bool>("TwoMeetProModel", true);
            InitTranslateModel(IsPro);
        }

        private void InitModel()
        {
            string personalSettingStrMine = AppStorage.Instance.Get<string>("TwoMineSet", "");
            // If deserializing gives null, the field defaults above stay in place.
            mineTwoSetBean = JsonConvert.DeserializeObject<TwoSetBean>(personalSettingStrMine);

            string personalSettingStrOther = AppStorage.Instance.Get<string>("TwoOtherSet", "");
            otherTwoSetBean = JsonConvert.DeserializeObject<TwoSetBean>(personalSettingStrOther);

            if (mineTwoSetBean != null)
            {
                // Only the names and the two keys are restored. The Tkey fields keep their
                // defaults unless a combo selection handler sets them from the chosen item.
                mineName = mineTwoSetBean.Presenter;
                fromNameMine = mineTwoSetBean.FromName;
                fromKeyMine = mineTwoSetBean.FromKey;
                toNameMine = mineTwoSetBean.ToName;
                toKeyMine = mineTwoSetBean.ToKey;
            }
            if (otherTwoSetBean != null)
            {
                otherName = otherTwoSetBean.Presenter;
                fromNameOther = otherTwoSetBean.FromName;
                fromKeyOther = otherTwoSetBean.FromKey;
                toNameOther = otherTwoSetBean.ToName;
                toKeyOther = otherTwoSetBean.ToKey;
            }

            // Each combo holds LanSuperBean items (the handlers cast SelectedItem to that type).
            // Items are matched by Value and displayed by Name.
            CbMineFrom.ItemsSource = DataUtils.GetSuperFromList();
            CbMineFrom.SelectedValuePath = "Value";
            CbMineFrom.DisplayMemberPath = "Name";

            CbMineTo.ItemsSource = DataUtils.GetSuperToList();
            CbMineTo.SelectedValuePath = "Value";
            CbMineTo.DisplayMemberPath = "Name";

            // Selection is made by key after binding, so a stored key must match some item's
            // Value. If none matches, nothing is selected and the fields keep the loaded values.
            CbMineFrom.SelectedValue = fromKeyMine;
            CbMineTo.SelectedValue = toKeyMine;

            CbOtherFrom.ItemsSource = DataUtils.GetSuperFromList();
            CbOtherFrom.SelectedValuePath = "Value";
            CbOtherFrom.DisplayMemberPath = "Name";

            CbOtherTo.ItemsSource = DataUtils.GetSuperToList();
            CbOtherTo.SelectedValuePath = "Value";
            CbOtherTo.DisplayMemberPath = "Name";

            CbOtherFrom.SelectedValue = fromKeyOther;
            CbOtherTo.SelectedValue = toKeyOther;
        }

        /// <summary>
        /// Highlights the card for the chosen mode, clears the highlight on the other card, and
        /// saves the choice. Each card click therefore updates both the UI and the stored
        /// preference.
        /// </summary>
        private void InitTranslateModel(bool IsPro)
        {
            this.IsPro = IsPro;
            // The microphone card is selected outside Pro mode; the system card is selected in Pro
            // mode.
            SetBrBg(!IsPro, BrMic, TbMic, TbMicDesc, IgMic);
            SetBrBg(IsPro, BrSystem, TbSystem, TbSystemDesc, IgSystem);
            AppStorage.Instance.Put("TwoMeetProModel", IsPro);
        }

        /// <summary>
        /// Paints one option card either as selected (tinted background, no border, green text,
        /// check image visible) or as unselected (light background, 1-pixel dark border, dark text,
        /// image hidden but still taking layout space).
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock, TextBlock textBlockDesc, Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                border.BorderBrush = null;
                border.BorderThickness = new Thickness(0);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#63B893");
                textBlockDesc.Foreground = OftenUtlis.ColorToBrush("#63B893");
                image.Visibility = Visibility.Visible;
            }
            else
            {
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new Thickness(1);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                textBlockDesc.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                image.Visibility = Visibility.Hidden;
            }
        }

        private void BrSystem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTranslateModel(true);
        }

        private void BrMic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTranslateModel(false);
        }

        private void CbMineFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, for example when SelectedValue
            // matches no entry. The null check then keeps the previous values.
            var selectedItem = (LanSuperBean)(CbMineFrom.SelectedItem);
            if (selectedItem != null)
            {
                fromNameMine = selectedItem.Name;
                fromKeyMine = selectedItem.Value;
                fromTkeyMine = selectedItem.ChangeValue;
            }
        }

        /// <summary>
        /// Swaps source and target for the local side. Each new key comes from the other
        /// direction's counterpart key, so it fits the code style of its list. For example, from
        /// zh-CN/zh-Hans and to en/en-US become from en-US/en and to zh-Hans/zh-CN.
        /// </summary>
        private void IgMineChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // All four codes are needed for the swap. If any is empty, the user is told to switch
            // by hand and nothing changes.
            if (string.IsNullOrEmpty(fromKeyMine) || string.IsNullOrEmpty(fromTkeyMine) || string.IsNullOrEmpty(toKeyMine) || string.IsNullOrEmpty(toTkeyMine))
            {
                OftenUtlis.ShowTips("暂不支持该语言的快捷切换，请手动切换");
                return;
            }
            var fromTmpKey = fromKeyMine;
            var fromChangeKey = fromTkeyMine;
            var toTmpKey = toKeyMine;
            var toChangeKey = toTkeyMine;
            fromKeyMine = toChangeKey;
            fromTkeyMine = toTmpKey;
            toKeyMine = fromChangeKey;
            toTkeyMine = fromTmpKey;
            // Setting SelectedValue moves the combos to the swapped keys. If a key is not in a
            // list, that combo ends up with no selection while the field still holds the swapped
            // key.
            CbMineFrom.SelectedValue = fromKeyMine;
            CbMineTo.SelectedValue = toKeyMine;
        }

        private void CbMineTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (LanSuperBean)(CbMineTo.SelectedItem);
            if (selectedItem != null)
            {
                toNameMine = selectedItem.Name;
                toKeyMine = selectedItem.Value;
                toTkeyMine = selectedItem.ChangeValue;
            }
        }

        private void CbOtherFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (LanSuperBean)(CbOtherFrom.SelectedItem);
            if (selectedItem != null)
            {
                fromNameOther = selectedItem.Name;
                fromKeyOther = selectedItem.Value;
                fromTkeyOther = selectedItem.ChangeValue;
            }
        }

        /// <summary>
        /// Same swap as on the local side, applied to the other speaker's fields and combos.
        /// </summary>
        private void IgOtherChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(fromKeyOther) || string.IsNullOrEmpty(fromTkeyOther) || string.IsNullOrEmpty(toKeyOther) || string.IsNullOrEmpty(toTkeyOther))
            {
                OftenUtlis.ShowTips("暂不支持该语言的快捷切换，请手动切换");
                return;
            }
            var fromTmpKey = fromKeyOther;
            var fromChangeKey = fromTkeyOther;
            var toTmpKey = toKeyOther;
            var toChangeKey = toTkeyOther;
            fromKeyOther = toChangeKey;
            fromTkeyOther = toTmpKey;
            toKeyOther = fromChangeKey;
            toTkeyOther = fromTmpKey;
            CbOtherFrom.SelectedValue = fromKeyOther;
            CbOtherTo.SelectedValue = toKeyOther;
        }

        private void CbOtherTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (LanSuperBean)(CbOtherTo.SelectedItem);
            if (selectedItem != null)
            {
                toNameOther = selectedItem.Name;
                toKeyOther = selectedItem.Value;
                toTkeyOther = selectedItem.ChangeValue;
            }
        }

        /// <summary>
        /// Start button. It validates the keys, saves both sides' settings, then runs the login,
        /// balance and device checks in that order. Any failed check shows a tip or starts the
        /// runtime install, then returns without opening the meeting.
        /// </summary>
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsPro)
            {
                // Pro mode accepts only languages in the two key lists. For example, a source key
                // of en-GB passes FromKeyList, but a target key outside ToKeyList still stops the
                // start.
                if (!FromKeyList.Contains(fromKeyMine) || !FromKeyList.Contains(fromKeyOther) || !ToKeyList.Contains(toKeyMine) || !ToKeyList.Contains(toKeyOther))
                {
                    OftenUtlis.ShowTips("该语言暂不支持Pro版");
                    return;
                }
            }
            // Settings are saved before the login check, so the chosen languages persist even when
            // the user cannot start.
            if (mineTwoSetBean != null)
            {
                mineTwoSetBean.FromName = fromNameMine;
                mineTwoSetBean.FromKey = fromKeyMine;
                mineTwoSetBean.ToName = toNameMine;
                mineTwoSetBean.ToKey = toKeyMine;
            }
            else
            {
                // A new bean gets an empty presenter and fixed values for the remaining
                // constructor arguments.
                mineTwoSetBean = new TwoSetBean("", fromNameMine, fromKeyMine, toNameMine, toKeyMine, "双语会议", (int)FunctionType.TwoSpeaker, 16, 3, 1, 2);
            }
            var personalSettingStrMine = JsonConvert.SerializeObject(mineTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoMineSet", personalSettingStrMine);

            if (otherTwoSetBean != null)
            {
                otherTwoSetBean.FromName = fromNameOther;
                otherTwoSetBean.FromKey = fromKeyOther;
                otherTwoSetBean.ToName = toNameOther;
                otherTwoSetBean.ToKey = toKeyOther;
            }
            else
            {
                otherTwoSetBean = new TwoSetBean("", fromNameOther, fromKeyOther, toNameOther, toKeyOther, "双语会议", (int)FunctionType.TwoSpeaker, 16, 3, 1, 2);
            }
            var personalSettingStrOther = JsonConvert.SerializeObject(otherTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoOtherSet", personalSettingStrOther);

            if (!UserUtils.IsLogin())
            {
                OftenUtlis.ShowTips("请登录后再使用");
                return;
            }

            // IsCanUse gates the feature by its type. When it returns false, a tip with a top-up
            // action is shown instead.
            if (OftenUtlis.IsCanUse((int)FunctionType.TwoSpeaker))
            {
                // Both device probes are awaited before either result is checked. The microphone
                // result is handled first.
                bool isAvailableMic = await DeviceCheckUtils.IsMicAvailable();
                bool isAvailableSpeaker = await DeviceCheckUtils.IsSpeakerAvailable();
                if (!isAvailableMic)
                {
                    OftenUtlis.ShowTips("当前默认麦克风不可用，请切换后再使用");
                    return;
                }
                // IsCanUseSpeech returns its failure text through speechMsg. One known message
                // triggers DeviceCheckUtils.InstallVc, another shows a driver tip, and any other
                // message returns silently.
                bool canMic = DeviceCheckUtils.IsCanUseSpeech(true, out string speechMsg);
                if (!canMic)
                {
                    if (speechMsg.Equals("初始化失败，缺少环境"))
                    {
                        DeviceCheckUtils.InstallVc();
                    }
                    else if (speechMsg.Equals("初始化失败，未知错误"))
                    {
                        OftenUtlis.ShowTips("检查设备管理器里麦克风驱动是否正常或更换设备");
                    }
                    return;
                }

                if (!isAvailableSpeaker)
                {
                    OftenUtlis.ShowTips("当前默认扬声器不可用，请切换后再使用");
                    return;
                }
                // Same check for the speaker, called with false.
                bool canSpeaker = DeviceCheckUtils.IsCanUseSpeech(false, out string speechSpeakerMsg);
                if (!canSpeaker)
                {
                    if (speechSpeakerMsg.Equals("初始化失败，缺少环境"))
                    {
                        DeviceCheckUtils.InstallVc();
                    }
                    else if (speechSpeakerMsg.Equals("初始化失败，未知错误"))
                    {
                        OftenUtlis.ShowTips("检查设备管理器里扬声器驱动是否正常或更换设备");
                    }
                    return;
                }

                // The meeting window becomes the application's MainWindow. An EventMain with
                // IsSend true and MainType 0 is then published on SimpleEventBus.
                var twoMeetWindow = new TwoMeetWindow();
                twoMeetWindow.Show();
                Application.Current.MainWindow = twoMeetWindow;
                SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 0 });
            }
            else
            {
                OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
