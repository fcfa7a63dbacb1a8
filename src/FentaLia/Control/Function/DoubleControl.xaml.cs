/*
 * A settings panel that lets the user pick source and target languages, an input device, a font
 * size, a show mode, a background and two font-style options before starting a session. The
 * constructor restores each choice from AppStorage and passes it to a matching Init method. Each
 * Init method repaints one option group and writes the value back to AppStorage, so the click
 * handlers only pass a constant. Text-style groups are repainted through SetBrBg, and pair-style
 * groups through SetBg on bordered "True"/"False" twins. The language fields are updated by the
 * combo handlers and the swap handler, and the start handler saves them, runs its checks and then
 * opens DoubleWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FentaLia.Utils;
using Newtonsoft.Json;
using SOLVODEX_MEET.Utils;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Model;
using FentaLia.Model;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// DoubleControl.xaml 的交互逻辑
    /// </summary>
    public partial class DoubleControl : UserControl
    {
        /// <summary>
        /// Defaults for the current language pair. The Key fields are matched against each combo
        /// item's Value. The Tkey fields hold the item's ChangeValue. InitModel assigns only the
        /// Key fields, so the Name and Tkey fields change only in the selection handlers.
        /// </summary>
        private string fromNameSuper = "英语（美国）";
        private string fromKeySuper = "en-US";
        private string fromTkeySuper = "en";
        private string toNameSuper = "简体中文";
        private string toKeySuper = "zh-Hans";
        private string toTkeySuper = "zh-CN";

        public DoubleControl()
        {
            // InitializeComponent has to come first, because every Init call below touches named
            // XAML elements that do not exist until it runs.
            InitializeComponent();
            InitDevice();
            InitModel();


            // When nothing is stored, the fallbacks are font size 16, show type 3, background 1,
            // first font style 1 and second font style 2. Each Init method stores its value again,
            // so these defaults are persisted on the first run.
            int fontSize = AppStorage.Instance.Get("FontSize", 16);
            InitFontSize(fontSize);
            int showType = AppStorage.Instance.Get("ShowType", 3);
            InitShowType(showType);

            int bgType = AppStorage.Instance.Get("BgType", 1);
            InitBgType(bgType);
            int oFontType = AppStorage.Instance.Get("OFontType", 1);
            InitOFont(oFontType);
            int tFontType = AppStorage.Instance.Get("TFontType", 2);
            InitTFont(tFontType);
        }

        /// <summary>
        /// Marks the microphone option as selected and the system option as unselected. Both device
        /// click handlers call it, so either click ends with the microphone option shown as
        /// selected.
        /// </summary>
        private void InitDevice()
        {
            SetBrBg(true, BrMic, TbMic, IgMic);
            SetBrBg(false, BrSystem, TbSystem, IgSystem);
        }

        private void InitModel()
        {
            // The record is looked up with 18, the same number used when the start handler builds
            // its record and checks IsCanUse.
            LanRecordBean lanRecordBean = UserUtils.GetLanRecord(18);
            //from
            CbFrom.ItemsSource = DataUtils.GetSuperFromList();
            // With SelectedValuePath set to Value, assigning a key string to SelectedValue selects
            // the item whose Value equals that string. DisplayMemberPath shows the item's Name.
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";
            //to
            CbTo.ItemsSource = DataUtils.GetSuperToList();
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";

            // Without a stored record, the pair falls back to the same en-US to zh-Hans pair the
            // fields start with.
            if (lanRecordBean != null)
            {
                fromKeySuper = lanRecordBean.FromKey;
                toKeySuper = lanRecordBean.ToKey;
            }
            else
            {
                fromKeySuper = "en-US";
                toKeySuper = "zh-Hans";
            }
            // If a key has no matching item in the list, WPF leaves the combo with no selected
            // item.
            CbFrom.SelectedValue = fromKeySuper;
            CbTo.SelectedValue = toKeySuper;
        }

        /// <summary>
        /// Highlights exactly one of the six size buttons and un-highlights the other five. For
        /// example, size 20 selects BrFont20 and clears 14, 16, 24, 46 and 56.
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
                default:
                    break;
            }
            AppStorage.Instance.Put("FontSize", size);
        }

        private void InitShowType(int type)
        {
            //仅译文 1
            //译文+原文 2
            //原文+译文 3
            switch (type)
            {
                // Each case selects one of the three show buttons and clears the other two, using
                // the values listed in the comment above.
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
                // An unlisted type changes no visuals but is still stored below.
                default:
                    break;
            }
            AppStorage.Instance.Put("ShowType", type);
        }

        /// <summary>
        /// Each background option has two borders. The "True" border is shown when the option is
        /// chosen and the "False" border is shown otherwise. For type 2, BrBg2True is visible and
        /// BrBg2False is hidden, while options 1 and 3 show only their False borders.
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
                    // There is no default case, so a value other than 1 to 3 leaves every border
                    // unchanged but is still written to storage.
                    break;
            }
            AppStorage.Instance.Put("BgType", type);
        }

        /// <summary>
        /// Uses the same True/False pairing as InitBgType, but over five options. For type 4, only
        /// BrOFontBg4True and the False borders of 1, 2, 3 and 5 are visible.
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
            // As with the other groups, a type outside 1 to 5 repaints nothing but is stored
            // anyway.
            AppStorage.Instance.Put("OFontType", type);
        }

        /// <summary>
        /// Mirrors InitOFont for the second font-style group, with its own five border pairs and
        /// the "TFontType" storage key. The constructor's default for this group is 2, not 1.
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
            // Values outside 1 to 5 fall through the switch without visual change but are still
            // persisted.
            AppStorage.Instance.Put("TFontType", type);
        }

        /// <summary>
        /// Hides with Visibility.Hidden, which keeps the border's layout space. This differs from
        /// SetBrBg, which collapses its check image.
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
        /// The handler ignores which border was clicked and reapplies the fixed device state.
        /// </summary>
        private void BrMic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitDevice();
        }

        /// <summary>
        /// Same effect as the microphone handler, because InitDevice takes no argument.
        /// </summary>
        private void BrSystem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitDevice();
        }

        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The "as" cast yields null when nothing is selected, for example after SelectedValue
            // was set to a key missing from the list. In that case the previous from fields are
            // kept.
            LanSuperBean lanSuperBean = CbFrom.SelectedItem as LanSuperBean;
            if (lanSuperBean != null)
            {
                // All three from fields are taken from the same item, so the name, key and
                // alternate code stay consistent after a manual pick.
                fromNameSuper = lanSuperBean.Name;
                fromKeySuper = lanSuperBean.Value;
                fromTkeySuper = lanSuperBean.ChangeValue;
            }
        }



        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as the source combo. A null selection leaves the previous target fields
            // untouched.
            LanSuperBean lanSuperBean = CbTo.SelectedItem as LanSuperBean;
            if (lanSuperBean != null)
            {
                toNameSuper = lanSuperBean.Name;
                toKeySuper = lanSuperBean.Value;
                toTkeySuper = lanSuperBean.ChangeValue;
            }
        }



        /// <summary>
        /// Swaps source and target. It needs all four codes, and the Tkey values come from each
        /// item's ChangeValue, so an item with an empty ChangeValue leads to the tip and no change.
        /// </summary>
        private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(fromKeySuper) ||
                string.IsNullOrEmpty(fromTkeySuper) ||
                string.IsNullOrEmpty(toKeySuper) ||
                string.IsNullOrEmpty(toTkeySuper))
            {
                OftenUtlis.ShowTips("暂不支持该语言的快捷切换，请手动切换");
            }
            else
            {
                // The old values are copied first because the four fields are overwritten one
                // after another. Without the copies, the later assignments would read values that
                // had already been swapped.
                string fromKeySuperCache = fromKeySuper;
                string fromTkeySuperCache = fromTkeySuper;
                string toKeySuperCache = toKeySuper;
                string toTkeySuperCache = toTkeySuper;
                // The roles cross over as well as swap. Starting from from en-US/en and to
                // zh-Hans/zh-CN, the result is fromKey zh-CN, fromTkey zh-Hans, toKey en and
                // toTkey en-US.
                fromKeySuper = toTkeySuperCache;
                fromTkeySuper = toKeySuperCache;
                toKeySuper = fromTkeySuperCache;
                toTkeySuper = fromKeySuperCache;

                // These assignments select the items whose Value equals the new keys, and the
                // selection handlers then reload all three fields of each side from those items.
                CbFrom.SelectedValue = fromKeySuper;
                CbTo.SelectedValue = toKeySuper;

            }
        }



        /// <summary>
        /// Each size handler passes its literal size, and InitFontSize handles the highlighting and
        /// storage.
        /// </summary>
        private void BrFont14_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(14);
        }

        private void BrFont16_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(16);
        }

        private void BrFont20_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(20);
        }

        private void BrFont24_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(24);
        }

        private void BrFont46_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(46);
        }

        private void BrFont56_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitFontSize(56);
        }

        /// <summary>
        /// The show handlers pass 1, 2 or 3, matching the cases of InitShowType.
        /// </summary>
        private void BrShow1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitShowType(1);
        }

        private void BrShow2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitShowType(2);
        }

        private void BrShow3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitShowType(3);
        }

        /// <summary>
        /// The background handlers pass 1 to 3, the only values InitBgType repaints.
        /// </summary>
        private void BrBg1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitBgType(1);
        }

        private void BrBg2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitBgType(2);
        }

        private void BrBg3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitBgType(3);
        }

        /// <summary>
        /// The first font-style handlers pass 1 to 5 to InitOFont, one per option border.
        /// </summary>
        private void BrOFontBg1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitOFont(1);
        }

        private void BrOFontBg2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitOFont(2);
        }

        private void BrOFontBg3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitOFont(3);
        }

        private void BrOFontBg4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitOFont(4);
        }

        private void BrOFontBg5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitOFont(5);
        }

        /// <summary>
        /// The second font-style handlers pass 1 to 5 to InitTFont in the same way.
        /// </summary>
        private void BrTFontBg1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTFont(1);
        }

        private void BrTFontBg2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTFont(2);
        }

        private void BrTFontBg3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTFont(3);
        }

        private void BrTFontBg4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTFont(4);
        }

        private void BrTFontBg5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTFont(5);
        }

        /// <summary>
        /// Paints one option as selected or unselected. Selected means a light green background, no
        /// border, green text and a visible check image. Unselected means a near-white background,
        /// a 1-pixel translucent black border, dark text and a collapsed image.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                // The border brush is cleared and the thickness set to 0 so the selected option
                // shows no outline. The else branch restores a thickness of 1.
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

                image.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An async void event handler. It runs the checks in order (login, balance, microphone,
        /// speech) and stops at the first failure, opening the session window only when all of them
        /// pass.
        /// </summary>
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The record is built from the current fields and tagged with 18, matching the number
            // InitModel uses to read a record back.
            LanRecordBean lanRecordBean = new LanRecordBean(fromNameSuper, fromKeySuper, toNameSuper, toKeySuper, "双语同传", 18);
            string langCache1 = JsonConvert.SerializeObject(lanRecordBean, JsonUtil.Settings);
            // Saved before any check, so the chosen pair is persisted even when login, balance or
            // device checks fail.
            AppStorage.Instance.Put("LanRecordDouble", langCache1);

            // The login failure path only shows a tip. The else block keeps the remaining checks
            // from running.
            if (!UserUtils.IsLogin())
            {
                OftenUtlis.ShowTips("请登录后再使用");
            }
            else
            {
                // Uses the same 18 as the record. Failing this check shows a tip with a recharge
                // option and ends the handler.
                if (!OftenUtlis.IsCanUse(18))
                {
                    OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
                    return;
                }
                // This check is awaited, so the rest of the handler resumes on the UI thread after
                // it completes.
                bool isAva = await DeviceCheckUtils.IsMicAvailable();
                if (!isAva)
                {
                    OftenUtlis.ShowTips("当前默认麦克风不可用，请切换后再使用");
                    return;
                }
                // On failure, the out message selects the reaction. One message triggers
                // InstallVc, another shows a driver tip, and any other message returns with no
                // tip.
                bool isCan = DeviceCheckUtils.IsCanUseSpeech(true, out string msg);
                if (!isCan)
                {
                    if (msg.Equals("初始化失败，缺少环境"))
                    {
                        DeviceCheckUtils.InstallVc();
                    }
                    else if (msg.Equals("初始化失败，未知错误"))
                    {
                        OftenUtlis.ShowTips("检查设备管理器里麦克风驱动是否正常或更换设备");
                    }

                    return;
                }
                // The new window is shown and then made the application's main window.
                WindowXaml.DoubleWindow doubleWindow = new WindowXaml.DoubleWindow();
                doubleWindow.Show();
                Application.Current.MainWindow = doubleWindow;
                //发送消息
                SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 0 });
            }
        }
    }
}
