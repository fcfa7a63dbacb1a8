/*
 * Serves as the settings panel for the headset translation mode, whose mode id 17 is passed to
 * every helper that takes one. It fills language and voice pickers, restores five display
 * preferences from AppStorage, and lets the user change each one by clicking option borders. Each
 * preference goes through one Init method, used both by the constructor and by the click handlers;
 * that method repaints the options and writes the value back to AppStorage. The current language
 * pair and voice live in instance fields, which ComboBox SelectionChanged handlers update. The
 * start button saves those fields, then checks login, allowance, microphone and speech readiness
 * in that order before it opens a SpeakWindow.
 */
using Newtonsoft.Json;
using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using SOLVODEX_MEET.Utils;
using FentaLia.WindowXaml;
using WpfAppTest.Model;
using FentaLia.Model;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// HeadsetControl.xaml 的交互逻辑
    /// </summary>
    public partial class HeadsetControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Current language pair and voice, read when the start button saves the record. InitModel
        /// overwrites only the two keys, so fromName and toName change only in the selection
        /// handlers. voiceKey stays empty until CbVoice reports a selection.
        /// </summary>
        string fromName = "英语（美国）", fromKey = "en-US", toName = "简体中文", toKey = "zh-Hans", voiceKey = "";
        public HeadsetControl()
        {
            // Must run first: the named elements used by every Init call below are created here
            // and are null before it.
            InitializeComponent();
            // The language pickers are filled before the display preferences are restored; the two
            // steps touch separate controls.
            InitModel();
            // Each stored value falls back to its default on a first run, for example 16 here.
            // Because every Init method also calls Put, that default is written to storage
            // straight away.
            int fontSize = AppStorage.Instance.Get("FontSize", 16);
            InitFontSize(fontSize);
            // The show type defaults to 3, so on a first run the third show option appears
            // selected.
            int showType = AppStorage.Instance.Get("ShowType", 3);
            InitShowType(showType);
            int bgType = AppStorage.Instance.Get("BgType", 1);
            InitBgType(bgType);
            // The original-text and translated-text font styles have different defaults (1 and 2),
            // so a first run highlights different options in the two rows.
            int orignType = AppStorage.Instance.Get("OFontType", 1);
            InitOFont(orignType);
            int transType = AppStorage.Instance.Get("TFontType", 2);
            InitTFont(transType);
        }

        private void InitModel()
        {
            // Id 17 is the same number used in the saved LanRecordBean, in IsCanUse and in the
            // SpeakWindow constructor. A null result means no record exists yet.
            LanRecordBean recordBean = UserUtils.GetLanRecord(17);
            CbFrom.ItemsSource = DataUtils.GetSuperFromList();
            // With SelectedValuePath set to "Value", assigning SelectedValue later picks the item
            // whose Value equals the key. A key that matches no item leaves the box with no
            // selection.
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";
            CbTo.ItemsSource = DataUtils.GetVoiceToList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";
            // When no record exists, both keys go back to the same defaults as the field
            // initialisers, which matters if InitModel is ever called again after a selection.
            if (recordBean != null)
            {
                fromKey = recordBean.FromKey;
                toKey = recordBean.ToKey;
            }
            else
            {
                fromKey = "en-US";
                toKey = "zh-Hans";
            }
            // The keys are assigned only after ItemsSource and SelectedValuePath are set, so the
            // lookup has items to match against.
            CbFrom.SelectedValue = fromKey;
            // InitModel never calls SetVoice. The voice list is filled only from
            // CbTo_SelectionChanged, after a target item has been selected.
            CbTo.SelectedValue = toKey;
        }


        /// <summary>
        /// Rebuilds the voice list for whatever toKey holds at call time, so toKey must be updated
        /// before this runs.
        /// </summary>
        private void SetVoice()
        {
            CbVoice.ItemsSource = DataUtils.GetVoiceList(toKey);
            CbVoice.SelectedValuePath = "Value";
            CbVoice.DisplayMemberPath = "Name";
            // Selecting the first entry makes CbVoice report a selection, and voiceKey then
            // follows the first voice of the new target language. Without this, voiceKey would
            // keep a voice from the previous language.
            CbVoice.SelectedIndex = 0;
        }


        /// <summary>
        /// Highlights one of six size buttons by calling SetBrBg once per button. A size outside
        /// 14, 16, 20, 24, 46 and 56 matches no case and leaves the buttons as they were.
        /// </summary>
        private void InitFontSize(int size)
        {
            switch (size)
            {
                case 14:
                    SetBrBg(true, BrFont14, TbFont14, IgFont14);
                    SetBrBg(false, BrFont16, TbFont16, IgFont16);
                    SetBrBg(false, BrFont20, TbFont20, IgFont20);
                    SetBrBg(false, BrFont24, TbFont24, IgFont24);
                    SetBrBg(false, BrFont46, TbFont46, IgFont46);
                    SetBrBg(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 16:
                    SetBrBg(false, BrFont14, TbFont14, IgFont14);
                    SetBrBg(true, BrFont16, TbFont16, IgFont16);
                    SetBrBg(false, BrFont20, TbFont20, IgFont20);
                    SetBrBg(false, BrFont24, TbFont24, IgFont24);
                    SetBrBg(false, BrFont46, TbFont46, IgFont46);
                    SetBrBg(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 20:
                    SetBrBg(false, BrFont14, TbFont14, IgFont14);
                    SetBrBg(false, BrFont16, TbFont16, IgFont16);
                    SetBrBg(true, BrFont20, TbFont20, IgFont20);
                    SetBrBg(false, BrFont24, TbFont24, IgFont24);
                    SetBrBg(false, BrFont46, TbFont46, IgFont46);
                    SetBrBg(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 24:
                    SetBrBg(false, BrFont14, TbFont14, IgFont14);
                    SetBrBg(false, BrFont16, TbFont16, IgFont16);
                    SetBrBg(false, BrFont20, TbFont20, IgFont20);
                    SetBrBg(true, BrFont24, TbFont24, IgFont24);
                    SetBrBg(false, BrFont46, TbFont46, IgFont46);
                    SetBrBg(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 46:
                    SetBrBg(false, BrFont14, TbFont14, IgFont14);
                    SetBrBg(false, BrFont16, TbFont16, IgFont16);
                    SetBrBg(false, BrFont20, TbFont20, IgFont20);
                    SetBrBg(false, BrFont24, TbFont24, IgFont24);
                    SetBrBg(true, BrFont46, TbFont46, IgFont46);
                    SetBrBg(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 56:
                    SetBrBg(false, BrFont14, TbFont14, IgFont14);
                    SetBrBg(false, BrFont16, TbFont16, IgFont16);
                    SetBrBg(false, BrFont20, TbFont20, IgFont20);
                    SetBrBg(false, BrFont24, TbFont24, IgFont24);
                    SetBrBg(false, BrFont46, TbFont46, IgFont46);
                    SetBrBg(true, BrFont56, TbFont56, IgFont56);
                    break;
            }

            // The value is stored even when no case matched. For example, a stored 18 stays 18 and
            // shows no highlight on the next start.
            AppStorage.Instance.Put("FontSize", size);
        }


        /// <summary>
        /// Same pattern as InitFontSize, with three show options. Values other than 1, 2 and 3
        /// change nothing on screen but are still stored.
        /// </summary>
        private void InitShowType(int type)
        {
            switch (type)
            {
                case 1:
                    SetBrBg(true, BrShow1, TbShow1, IgShow1);
                    SetBrBg(false, BrShow2, TbShow2, IgShow2);
                    SetBrBg(false, BrShow3, TbShow3, IgShow3);
                    break;
                case 2:
                    SetBrBg(false, BrShow1, TbShow1, IgShow1);
                    SetBrBg(true, BrShow2, TbShow2, IgShow2);
                    SetBrBg(false, BrShow3, TbShow3, IgShow3);
                    break;
                case 3:
                    SetBrBg(false, BrShow1, TbShow1, IgShow1);
                    SetBrBg(false, BrShow2, TbShow2, IgShow2);
                    SetBrBg(true, BrShow3, TbShow3, IgShow3);
                    break;
            }
            AppStorage.Instance.Put("ShowType", type);
        }

        /// <summary>
        /// Each background option is drawn as a pair of overlaid borders, a True variant and a
        /// False variant. The chosen option shows its True border and hides its False border, and
        /// every other option does the reverse. For example, type 2 shows BrBg1False, BrBg2True and
        /// BrBg3False.
        /// </summary>
        private void InitBgType(int type)
        {
            switch (type)
            {
                case 1:
                    SetBg(true, BrBg1True);
                    SetBg(false, BrBg1False);
                    SetBg(false, BrBg2True);
                    SetBg(true, BrBg2False);
                    SetBg(false, BrBg3True);
                    SetBg(true, BrBg3False);
                    break;
                case 2:
                    SetBg(false, BrBg1True);
                    SetBg(true, BrBg1False);
                    SetBg(true, BrBg2True);
                    SetBg(false, BrBg2False);
                    SetBg(false, BrBg3True);
                    SetBg(true, BrBg3False);
                    break;
                case 3:
                    SetBg(false, BrBg1True);
                    SetBg(true, BrBg1False);
                    SetBg(false, BrBg2True);
                    SetBg(true, BrBg2False);
                    SetBg(true, BrBg3True);
                    SetBg(false, BrBg3False);
                    break;
            }
            // Stored even when type matched no case, like the other Init methods.
            AppStorage.Instance.Put("BgType", type);
        }

        /// <summary>
        /// Same paired-border scheme as InitBgType, over five original-text font options. For type
        /// 4, only BrOFontBg4True and the False borders of options 1, 2, 3 and 5 are visible.
        /// </summary>
        private void InitOFont(int type)
        {
            switch (type)
            {
                case 1:
                    SetBg(true, BrOFontBg1True);
                    SetBg(false, BrOFontBg1False);
                    SetBg(false, BrOFontBg2True);
                    SetBg(true, BrOFontBg2False);
                    SetBg(false, BrOFontBg3True);
                    SetBg(true, BrOFontBg3False);
                    SetBg(false, BrOFontBg4True);
                    SetBg(true, BrOFontBg4False);
                    SetBg(false, BrOFontBg5True);
                    SetBg(true, BrOFontBg5False);
                    break;
                case 2:
                    SetBg(false, BrOFontBg1True);
                    SetBg(true, BrOFontBg1False);
                    SetBg(true, BrOFontBg2True);
                    SetBg(false, BrOFontBg2False);
                    SetBg(false, BrOFontBg3True);
                    SetBg(true, BrOFontBg3False);
                    SetBg(false, BrOFontBg4True);
                    SetBg(true, BrOFontBg4False);
                    SetBg(false, BrOFontBg5True);
                    SetBg(true, BrOFontBg5False);
                    break;
                case 3:
                    SetBg(false, BrOFontBg1True);
                    SetBg(true, BrOFontBg1False);
                    SetBg(false, BrOFontBg2True);
                    SetBg(true, BrOFontBg2False);
                    SetBg(true, BrOFontBg3True);
                    SetBg(false, BrOFontBg3False);
                    SetBg(false, BrOFontBg4True);
                    SetBg(true, BrOFontBg4False);
                    SetBg(false, BrOFontBg5True);
                    SetBg(true, BrOFontBg5False);
                    break;
                case 4:
                    SetBg(false, BrOFontBg1True);
                    SetBg(true, BrOFontBg1False);
                    SetBg(false, BrOFontBg2True);
                    SetBg(true, BrOFontBg2False);
                    SetBg(false, BrOFontBg3True);
                    SetBg(true, BrOFontBg3False);
                    SetBg(true, BrOFontBg4True);
                    SetBg(false, BrOFontBg4False);
                    SetBg(false, BrOFontBg5True);
                    SetBg(true, BrOFontBg5False);
                    break;
                case 5:
                    SetBg(false, BrOFontBg1True);
                    SetBg(true, BrOFontBg1False);
                    SetBg(false, BrOFontBg2True);
                    SetBg(true, BrOFontBg2False);
                    SetBg(false, BrOFontBg3True);
                    SetBg(true, BrOFontBg3False);
                    SetBg(false, BrOFontBg4True);
                    SetBg(true, BrOFontBg4False);
                    SetBg(true, BrOFontBg5True);
                    SetBg(false, BrOFontBg5False);
                    break;
            }
            // Persisted under "OFontType", the key the constructor reads back with default 1.
            AppStorage.Instance.Put("OFontType", type);
        }


        /// <summary>
        /// Mirror of InitOFont for the translated-text font row, using the BrTFontBg borders and
        /// the "TFontType" key.
        /// </summary>
        private void InitTFont(int type)
        {
            switch (type)
            {
                case 1:
                    SetBg(true, BrTFontBg1True);
                    SetBg(false, BrTFontBg1False);
                    SetBg(false, BrTFontBg2True);
                    SetBg(true, BrTFontBg2False);
                    SetBg(false, BrTFontBg3True);
                    SetBg(true, BrTFontBg3False);
                    SetBg(false, BrTFontBg4True);
                    SetBg(true, BrTFontBg4False);
                    SetBg(false, BrTFontBg5True);
                    SetBg(true, BrTFontBg5False);
                    break;
                case 2:
                    SetBg(false, BrTFontBg1True);
                    SetBg(true, BrTFontBg1False);
                    SetBg(true, BrTFontBg2True);
                    SetBg(false, BrTFontBg2False);
                    SetBg(false, BrTFontBg3True);
                    SetBg(true, BrTFontBg3False);
                    SetBg(false, BrTFontBg4True);
                    SetBg(true, BrTFontBg4False);
                    SetBg(false, BrTFontBg5True);
                    SetBg(true, BrTFontBg5False);
                    break;
                case 3:
                    SetBg(false, BrTFontBg1True);
                    SetBg(true, BrTFontBg1False);
                    SetBg(false, BrTFontBg2True);
                    SetBg(true, BrTFontBg2False);
                    SetBg(true, BrTFontBg3True);
                    SetBg(false, BrTFontBg3False);
                    SetBg(false, BrTFontBg4True);
                    SetBg(true, BrTFontBg4False);
                    SetBg(false, BrTFontBg5True);
                    SetBg(true, BrTFontBg5False);
                    break;
                case 4:
                    SetBg(false, BrTFontBg1True);
                    SetBg(true, BrTFontBg1False);
                    SetBg(false, BrTFontBg2True);
                    SetBg(true, BrTFontBg2False);
                    SetBg(false, BrTFontBg3True);
                    SetBg(true, BrTFontBg3False);
                    SetBg(true, BrTFontBg4True);
                    SetBg(false, BrTFontBg4False);
                    SetBg(false, BrTFontBg5True);
                    SetBg(true, BrTFontBg5False);
                    break;
                case 5:
                    SetBg(false, BrTFontBg1True);
                    SetBg(true, BrTFontBg1False);
                    SetBg(false, BrTFontBg2True);
                    SetBg(true, BrTFontBg2False);
                    SetBg(false, BrTFontBg3True);
                    SetBg(true, BrTFontBg3False);
                    SetBg(false, BrTFontBg4True);
                    SetBg(true, BrTFontBg4False);
                    SetBg(true, BrTFontBg5True);
                    SetBg(false, BrTFontBg5False);
                    break;
            }
            // Persisted under "TFontType", which the constructor reads back with default 2.
            AppStorage.Instance.Put("TFontType", type);
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so a hidden border keeps its layout space and
        /// swapping a True/False pair does not shift neighbouring elements.
        /// </summary>
        private void SetBg(bool isShow, Border border)
        {
            if (isShow)
            {
                border.Visibility = Visibility.Visible;
            }
            else
            {
                border.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Selected state: tinted fill, no outline, coloured text and a visible marker image.
        /// Unselected state: light fill, 1px outline, dark text and a collapsed image.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                // Clearing the brush and setting thickness to 0 removes the outline completely;
                // the unselected branch restores both.
                border.BorderBrush = null;
                border.BorderThickness = new Thickness(0);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#63B893");
                image.Visibility = Visibility.Visible;
            }
            else
            {
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new Thickness(1);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                // Collapsed, unlike SetBg's Hidden, removes the marker image from layout when the
                // option is not selected.
                image.Visibility = Visibility.Collapsed;
            }
        }

        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null when nothing is selected or the item is not a LanSuperBean,
            // and in that case the fields keep their previous values.
            LanSuperBean superBean = CbFrom.SelectedItem as LanSuperBean;
            if (superBean != null)
            {
                fromName = superBean.Name;
                fromKey = superBean.Value;
            }
        }


        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Target items are CheckBoxItem, not LanSuperBean, because CbTo is filled from a
            // different list than CbFrom.
            CheckBoxItem superBean = CbTo.SelectedItem as CheckBoxItem;
            if (superBean != null)
            {
                toName = superBean.Name;
                // toKey is assigned before SetVoice, which reads it to build the voice list.
                toKey = superBean.Value;
                SetVoice();

            }
        }

        private void CbVoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null item, for example while the voice list is being replaced, leaves voiceKey
            // unchanged.
            CheckBoxItem superBean = CbVoice.SelectedItem as CheckBoxItem;
            if (superBean != null)
            {
                voiceKey = superBean.Value;
            }
        }

        /// <summary>
        /// Each click handler passes a fixed value to the shared Init method, which repaints the
        /// row and persists the choice at once; there is no separate save step for display
        /// preferences.
        /// </summary>
        private void BrFont14_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(14);
        }

        private void BrFont16_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(16);
        }

        private void BrFont20_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(20);
        }

        private void BrFont24_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(24);
        }

        private void BrFont46_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(46);
        }

        private void BrFont56_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitFontSize(56);
        }

        /// <summary>
        /// The show-type handlers pass 1 to 3, which are the only values InitShowType highlights.
        /// </summary>
        private void BrShow1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitShowType(1);
        }

        private void BrShow2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitShowType(2);
        }

        private void BrShow3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitShowType(3);
        }

        /// <summary>
        /// The background handlers pass 1 to 3, matching the three border pairs in InitBgType.
        /// </summary>
        private void BrBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitBgType(1);
        }

        private void BrBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitBgType(2);
        }

        private void BrBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitBgType(3);
        }

        /// <summary>
        /// The original-font handlers pass 1 to 5, matching the five cases in InitOFont.
        /// </summary>
        private void BrOFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitOFont(1);
        }

        private void BrOFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitOFont(2);
        }

        private void BrOFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitOFont(3);
        }

        private void BrOFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitOFont(4);
        }

        private void BrOFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitOFont(5);
        }


        /// <summary>
        /// The translated-font handlers pass 1 to 5 to InitTFont, in the same way as the
        /// original-font row.
        /// </summary>
        private void BrTFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitTFont(1);
        }

        private void BrTFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitTFont(2);
        }

        private void BrTFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitTFont(3);
        }

        private void BrTFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitTFont(4);
        }

        private void BrTFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitTFont(5);
        }

        /// <summary>
        /// Starts headset translation. The language record and voice are saved before any check, so
        /// the choices persist even when the launch is then refused. Being async void, this
        /// handler's exceptions after the await are not returned to the caller.
        /// </summary>
        private async void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //保存数据
            string lanRecord = JsonConvert.SerializeObject(new LanRecordBean(fromName, fromKey, toName, toKey, "耳机翻译", 17),
                 JsonUtil.Settings);
            // The record goes under "LanRecordHeadset", and the voice under a separate key,
            // "VoiceKeyHeadset". voiceKey may still be empty if no voice was ever selected.
            AppStorage.Instance.Put("LanRecordHeadset", lanRecord);
            AppStorage.Instance.Put("VoiceKeyHeadset", voiceKey);
            // The login check comes first; a logged-out user gets a tip and no further checks run.
            if (!UserUtils.IsLogin())
            {
                OftenUtlis.ShowTips("请登录后再使用", 0, "");
                return;
            }
            // If IsCanUse(17) is false, the last branch shows a tip with a recharge action instead
            // of starting.
            if (OftenUtlis.IsCanUse(17))
            {
                // The microphone check is awaited, so the UI stays responsive while the default
                // device is probed.
                if (await FentaLia.Utils.DeviceCheckUtils.IsMicAvailable())
                {
                    string msg;
                    // IsCanUseSpeech reports failure through msg. Only two specific messages get a
                    // follow-up; any other failure message ends the handler without showing
                    // anything.
                    if (!FentaLia.Utils.DeviceCheckUtils.IsCanUseSpeech(true, out msg))
                    {
                        if (msg.Equals("初始化失败，缺少环境"))
                        {
                            // For the missing-environment message, an install is started instead
                            // of a tip, and the user must press start again afterwards.
                            FentaLia.Utils.DeviceCheckUtils.InstallVc();
                        }
                        else if (msg.Equals("初始化失败，未知错误"))
                        {
                            // For the unknown-error message, the tip points to the microphone
                            // driver or to a different device.
                            OftenUtlis.ShowTips("检查设备管理器里麦克风驱动是否正常或更换设备", 0, "");
                        }
                        return;
                    }
                    // Id 17 opens the speak window in headset mode. Setting it as the application
                    // MainWindow changes which window WPF treats as main from then on.
                    SpeakWindow speakWindow = new SpeakWindow(17);
                    speakWindow.Show();
                    Application.Current.MainWindow = speakWindow;
                    // Published only after the window is shown, so subscribers see the new main
                    // window already in place.
                    SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 0 });
                }
                else
                {
                    // Reached when the awaited microphone check fails; the speech check is then
                    // skipped.
                    OftenUtlis.ShowTips("当前默认麦克风不可用，请切换后再使用", 0, "");
                }
            }
            else
            {
                OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
            }
        }

    }
}
