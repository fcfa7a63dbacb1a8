/*
 * Settings panel for a two-party bilingual display. The user picks a vertical or horizontal
 * arrangement, a background option 1–3, and, for the own ("mine") and the other side each, a show
 * option 1–3, two colour options 1–5, a presenter name and a font size. Each choice is shown by
 * toggling Border visibility or selection styling, and is written to AppStorage. Per-side state
 * lives in a TwoSetBean plus mirrored int fields, and each bean is stored as JSON under
 * "TwoMineSet" or "TwoOtherSet". The selector methods save at once, while the name and size are
 * saved only when their own save borders are clicked.
 */
using FentaLia.Model;
using System.CodeDom;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using SOLVODEX_MEET.Utils;
using QualaRio.Network;
using QualaRio.Utils;

namespace FentaLia.Control.Meeting {
    /// <summary>
    /// MeetingFontControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingFontControl : System.Windows.Controls.UserControl {
        /// <summary>
        /// Own side's settings object, serialized whole into "TwoMineSet". InitSet assigns it in
        /// both of its branches, so it is non-null once construction finishes.
        /// </summary>
        private TwoSetBean? mineTwoSetBean;
        /// <summary>
        /// Other side's settings object, serialized whole into "TwoOtherSet"; like the own bean,
        /// InitSet always assigns it.
        /// </summary>
        private TwoSetBean? otherTwoSetBean;
        /// <summary>
        /// The mine* fields mirror the own bean. Their initial values are what the UI shows when
        /// nothing is stored, and they are also passed to the fallback bean built in InitSet.
        /// </summary>
        private string? mineName = "";
        /// <summary>
        /// With no stored settings, TbMineSize shows "16".
        /// </summary>
        private int mineFontType = 16;
        /// <summary>
        /// Default show option 3, so the third show border starts highlighted when nothing is
        /// stored.
        /// </summary>
        private int mineShowType = 3;
        /// <summary>
        /// Default colour options: 1 for the O group and 2 for the T group, matching the literals
        /// used in the other side's fallback bean.
        /// </summary>
        private int mineOColorType = 1;
        private int mineTColorType = 2;

        /// <summary>
        /// The other* fields mirror the other bean and start from the same defaults as the mine*
        /// fields.
        /// </summary>
        private string? otherName = "";
        private int otherFontType = 16;
        private int otherShowType = 3;
        private int otherOColorType = 1;
        private int otherTColorType = 2;


        /// <summary>
        /// Restores the arrangement, background and per-side settings from AppStorage and paints
        /// the matching selection state.
        /// </summary>
        public MeetingFontControl() {
            // Must run first, because every following call writes to elements declared in the
            // XAML.
            InitializeComponent();
            // Missing key defaults to true, which selects the vertical option.
            var isVertical = AppStorage.Instance.Get("TwoArrangeType", true);
            InitArrange(isVertical);
            // Missing key defaults to 1, the first background option.
            var bgType = AppStorage.Instance.Get("BgType", 1);
            InitBgType(bgType);

            // Runs last; it loads both beans and then calls the selector methods, which save the
            // beans back to storage.
            InitSet();
        }

        /// <summary>
        /// Gives the chosen arrangement border the selected style, gives the other one the
        /// unselected style, and stores the flag. For example, false styles BrHorizontal as
        /// selected and BrVertical as plain, then stores false. Called from the constructor, it
        /// rewrites the value it was just given.
        /// </summary>
        private void InitArrange(bool isVertical) {
            SetBrBg(isVertical, BrVertical, TbVertical, IgVertical);
            SetBrBg(!isVertical, BrHorizontal, TbHorizontal, IgHorizontal);
            AppStorage.Instance.Put("TwoArrangeType", isVertical);
        }

        /// <summary>
        /// Each background option has a "True" and a "False" border. The chosen option shows its
        /// True border and hides its False one, and the other options get the reverse. For example,
        /// type 2 shows BrBg2True and hides BrBg2False, while options 1 and 3 show their False
        /// borders.
        /// </summary>
        private void InitBgType(int type) {
            switch (type) {
                case 1: {
                        SetBg(true, BrBg1True);
                        SetBg(false, BrBg1False);
                        SetBg(false, BrBg2True);
                        SetBg(true, BrBg2False);
                        SetBg(false, BrBg3True);
                        SetBg(true, BrBg3False);
                        break;
                    }
                case 2: {
                        SetBg(false, BrBg1True);
                        SetBg(true, BrBg1False);
                        SetBg(true, BrBg2True);
                        SetBg(false, BrBg2False);
                        SetBg(false, BrBg3True);
                        SetBg(true, BrBg3False);
                        break;
                    }
                case 3: {
                        SetBg(false, BrBg1True);
                        SetBg(true, BrBg1False);
                        SetBg(false, BrBg2True);
                        SetBg(true, BrBg2False);
                        SetBg(true, BrBg3True);
                        SetBg(false, BrBg3False);
                        break;
                    }
            }
            // Stored even when type is outside 1–3; in that case no border changes, but the value
            // is still persisted.
            AppStorage.Instance.Put("BgType", type);
        }

        /// <summary>
        /// Loads both sides' settings from JSON, falls back to built-in defaults when a bean is
        /// missing, then fills the text boxes and selection groups from the resulting field values.
        /// </summary>
        private void InitSet() {
            var twoMineSet = AppStorage.Instance.Get("TwoMineSet", "");
            // When deserialization gives null, the else branch below builds a default bean
            // instead.
            mineTwoSetBean = JsonConvert.DeserializeObject<TwoSetBean?>(twoMineSet);
            var twoOtherSet = AppStorage.Instance.Get("TwoOtherSet", "");
            otherTwoSetBean = JsonConvert.DeserializeObject<TwoSetBean?>(twoOtherSet);
            // Copies the stored values into the fields, because the UI setup at the end of this
            // method reads the fields rather than the bean.
            if (mineTwoSetBean != null) {
                mineName = mineTwoSetBean.Presenter;
                mineFontType = mineTwoSetBean.FontType;
                mineShowType = mineTwoSetBean.ShowType;
                mineOColorType = mineTwoSetBean.OColorType;
                mineTColorType = mineTwoSetBean.TColorType;
            }
            else {
                // The fallback bean takes its last four numbers from the fields, which at this
                // point still hold their initial values 16, 3, 1 and 2. The own-side fallback
                // lists zh-CN before en.
                mineTwoSetBean = new TwoSetBean("", "简体中文", "zh-CN", "英语（美国）", "en", "双语会议", 22, mineFontType,
                    mineShowType, mineOColorType, mineTColorType);
            }
            if (otherTwoSetBean != null) {
                otherName = otherTwoSetBean.Presenter;
                otherFontType = otherTwoSetBean.FontType;
                otherShowType = otherTwoSetBean.ShowType;
                otherOColorType = otherTwoSetBean.OColorType;
                otherTColorType = otherTwoSetBean.TColorType;
            }
            else {
                // The other side's fallback uses literals equal to the field defaults, and lists
                // en-US before zh-Hans, the reverse order of the own side.
                otherTwoSetBean = new TwoSetBean("", "英语（美国）", "en-US", "简体中文", "zh-Hans", "双语会议", 22, 16,
                    3, 1, 2);
            }
            // The names and sizes only populate the text boxes here; editing those boxes saves
            // nothing until the matching save border is clicked.
            TbMineName.Text = mineName;
            TbOtherName.Text = otherName;
            TbMineSize.Text = mineFontType.ToString();
            TbOtherSize.Text = otherFontType.ToString();
            // Each of these six calls also writes its value into the bean and saves it, so opening
            // the control persists both beans, including freshly built default beans when storage
            // held none.
            InitShowType(mineShowType, true);
            InitShowType(otherShowType, false);
            InitOFont(mineOColorType, true);
            InitOFont(otherOColorType, false);
            InitTFont(mineTColorType, true);
            InitTFont(otherTColorType, false);
        }

        /// <summary>
        /// Selects one of three show options for the chosen side, applies the selection styling and
        /// saves the bean. isMine picks which field, border set and storage key are used.
        /// </summary>
        private void InitShowType(int type, bool isMine) {
            if (isMine) {
                // The field is updated before the switch, so a value outside 1–3 is still stored
                // even though no border restyles.
                mineShowType = type;
                // Exactly one of the three option borders receives the selected style; for
                // example, type 2 selects BrMineShow2 and resets options 1 and 3 to the plain
                // style.
                switch (type) {
                    case 1: {
                            SetBrBg(true, BrMineShow1, TbMineShow1, IgMineShow1);
                            SetBrBg(false, BrMineShow2, TbMineShow2, IgMineShow2);
                            SetBrBg(false, BrMineShow3, TbMineShow3, IgMineShow3);
                            break;
                        }
                    case 2: {
                            SetBrBg(false, BrMineShow1, TbMineShow1, IgMineShow1);
                            SetBrBg(true, BrMineShow2, TbMineShow2, IgMineShow2);
                            SetBrBg(false, BrMineShow3, TbMineShow3, IgMineShow3);
                            break;
                        }
                    case 3: {
                            SetBrBg(false, BrMineShow1, TbMineShow1, IgMineShow1);
                            SetBrBg(false, BrMineShow2, TbMineShow2, IgMineShow2);
                            SetBrBg(true, BrMineShow3, TbMineShow3, IgMineShow3);
                            break;
                        }
                }

                // After InitSet the bean is non-null, so every call from then on reaches
                // SaveMineData and writes to storage immediately.
                if (mineTwoSetBean != null) {
                    mineTwoSetBean.ShowType = mineShowType;
                    SaveMineData();
                }
            }
            else {
                // Mirror of the own branch, using the Other borders, otherShowType and the
                // "TwoOtherSet" key.
                otherShowType = type;
                switch (type) {
                    case 1: {
                            SetBrBg(true, BrOtherShow1, TbOtherShow1, IgOtherShow1);
                            SetBrBg(false, BrOtherShow2, TbOtherShow2, IgOtherShow2);
                            SetBrBg(false, BrOtherShow3, TbOtherShow3, IgOtherShow3);
                            break;
                        }
                    case 2: {
                            SetBrBg(false, BrOtherShow1, TbOtherShow1, IgOtherShow1);
                            SetBrBg(true, BrOtherShow2, TbOtherShow2, IgOtherShow2);
                            SetBrBg(false, BrOtherShow3, TbOtherShow3, IgOtherShow3);
                            break;
                        }
                    case 3: {
                            SetBrBg(false, BrOtherShow1, TbOtherShow1, IgOtherShow1);
                            SetBrBg(false, BrOtherShow2, TbOtherShow2, IgOtherShow2);
                            SetBrBg(true, BrOtherShow3, TbOtherShow3, IgOtherShow3);
                            break;
                        }
                }

                // Saves only the other side's bean; the own bean is left untouched.
                if (otherTwoSetBean != null) {
                    otherTwoSetBean.ShowType = otherShowType;
                    SaveOtherData();
                }
            }
        }

        /// <summary>
        /// Selects one of five O-colour options for the chosen side. Each option is a True/False
        /// border pair, and the chosen pair shows True while the four others show False; the new
        /// value is then written to the bean and saved.
        /// </summary>
        private void InitOFont(int type, bool isMine) {
            if (isMine) {
                // Stored before the switch, so an unknown value is persisted while all ten borders
                // keep their previous visibility.
                mineOColorType = type;
                // Example: type 3 shows BrMineOFontBg3True and hides BrMineOFontBg3False, while
                // pairs 1, 2, 4 and 5 hide True and show False.
                switch (type) {
                    case 1: {
                            SetBg(true, BrMineOFontBg1True);
                            SetBg(false, BrMineOFontBg1False);
                            SetBg(false, BrMineOFontBg2True);
                            SetBg(true, BrMineOFontBg2False);
                            SetBg(false, BrMineOFontBg3True);
                            SetBg(true, BrMineOFontBg3False);
                            SetBg(false, BrMineOFontBg4True);
                            SetBg(true, BrMineOFontBg4False);
                            SetBg(false, BrMineOFontBg5True);
                            SetBg(true, BrMineOFontBg5False);
                            break;
                        }
                    case 2: {
                            SetBg(false, BrMineOFontBg1True);
                            SetBg(true, BrMineOFontBg1False);
                            SetBg(true, BrMineOFontBg2True);
                            SetBg(false, BrMineOFontBg2False);
                            SetBg(false, BrMineOFontBg3True);
                            SetBg(true, BrMineOFontBg3False);
                            SetBg(false, BrMineOFontBg4True);
                            SetBg(true, BrMineOFontBg4False);
                            SetBg(false, BrMineOFontBg5True);
                            SetBg(true, BrMineOFontBg5False);
                            break;
                        }
                    case 3: {
                            SetBg(false, BrMineOFontBg1True);
                            SetBg(true, BrMineOFontBg1False);
                            SetBg(false, BrMineOFontBg2True);
                            SetBg(true, BrMineOFontBg2False);
                            SetBg(true, BrMineOFontBg3True);
                            SetBg(false, BrMineOFontBg3False);
                            SetBg(false, BrMineOFontBg4True);
                            SetBg(true, BrMineOFontBg4False);
                            SetBg(false, BrMineOFontBg5True);
                            SetBg(true, BrMineOFontBg5False);
                            break;
                        }
                    case 4: {
                            SetBg(false, BrMineOFontBg1True);
                            SetBg(true, BrMineOFontBg1False);
                            SetBg(false, BrMineOFontBg2True);
                            SetBg(true, BrMineOFontBg2False);
                            SetBg(false, BrMineOFontBg3True);
                            SetBg(true, BrMineOFontBg3False);
                            SetBg(true, BrMineOFontBg4True);
                            SetBg(false, BrMineOFontBg4False);
                            SetBg(false, BrMineOFontBg5True);
                            SetBg(true, BrMineOFontBg5False);
                            break;
                        }
                    case 5: {
                            SetBg(false, BrMineOFontBg1True);
                            SetBg(true, BrMineOFontBg1False);
                            SetBg(false, BrMineOFontBg2True);
                            SetBg(true, BrMineOFontBg2False);
                            SetBg(false, BrMineOFontBg3True);
                            SetBg(true, BrMineOFontBg3False);
                            SetBg(false, BrMineOFontBg4True);
                            SetBg(true, BrMineOFontBg4False);
                            SetBg(true, BrMineOFontBg5True);
                            SetBg(false, BrMineOFontBg5False);
                            break;
                        }
                }

                // Persists the own bean, including any earlier changes held on it, such as a name
                // typed and saved before.
                if (mineTwoSetBean != null) {
                    mineTwoSetBean.OColorType = mineOColorType;
                    SaveMineData();
                }
            }
            else {
                // Same five-pair logic for the other side's O-colour borders, saving into
                // "TwoOtherSet".
                otherOColorType = type;
                switch (type) {
                    case 1: {
                            SetBg(true, BrOtherOFontBg1True);
                            SetBg(false, BrOtherOFontBg1False);
                            SetBg(false, BrOtherOFontBg2True);
                            SetBg(true, BrOtherOFontBg2False);
                            SetBg(false, BrOtherOFontBg3True);
                            SetBg(true, BrOtherOFontBg3False);
                            SetBg(false, BrOtherOFontBg4True);
                            SetBg(true, BrOtherOFontBg4False);
                            SetBg(false, BrOtherOFontBg5True);
                            SetBg(true, BrOtherOFontBg5False);
                            break;
                        }
                    case 2: {
                            SetBg(false, BrOtherOFontBg1True);
                            SetBg(true, BrOtherOFontBg1False);
                            SetBg(true, BrOtherOFontBg2True);
                            SetBg(false, BrOtherOFontBg2False);
                            SetBg(false, BrOtherOFontBg3True);
                            SetBg(true, BrOtherOFontBg3False);
                            SetBg(false, BrOtherOFontBg4True);
                            SetBg(true, BrOtherOFontBg4False);
                            SetBg(false, BrOtherOFontBg5True);
                            SetBg(true, BrOtherOFontBg5False);
                            break;
                        }
                    case 3: {
                            SetBg(false, BrOtherOFontBg1True);
                            SetBg(true, BrOtherOFontBg1False);
                            SetBg(false, BrOtherOFontBg2True);
                            SetBg(true, BrOtherOFontBg2False);
                            SetBg(true, BrOtherOFontBg3True);
                            SetBg(false, BrOtherOFontBg3False);
                            SetBg(false, BrOtherOFontBg4True);
                            SetBg(true, BrOtherOFontBg4False);
                            SetBg(false, BrOtherOFontBg5True);
                            SetBg(true, BrOtherOFontBg5False);
                            break;
                        }
                    case 4: {
                            SetBg(false, BrOtherOFontBg1True);
                            SetBg(true, BrOtherOFontBg1False);
                            SetBg(false, BrOtherOFontBg2True);
                            SetBg(true, BrOtherOFontBg2False);
                            SetBg(false, BrOtherOFontBg3True);
                            SetBg(true, BrOtherOFontBg3False);
                            SetBg(true, BrOtherOFontBg4True);
                            SetBg(false, BrOtherOFontBg4False);
                            SetBg(false, BrOtherOFontBg5True);
                            SetBg(true, BrOtherOFontBg5False);
                            break;
                        }
                    case 5: {
                            SetBg(false, BrOtherOFontBg1True);
                            SetBg(true, BrOtherOFontBg1False);
                            SetBg(false, BrOtherOFontBg2True);
                            SetBg(true, BrOtherOFontBg2False);
                            SetBg(false, BrOtherOFontBg3True);
                            SetBg(true, BrOtherOFontBg3False);
                            SetBg(false, BrOtherOFontBg4True);
                            SetBg(true, BrOtherOFontBg4False);
                            SetBg(true, BrOtherOFontBg5True);
                            SetBg(false, BrOtherOFontBg5False);
                            break;
                        }
                }

                if (otherTwoSetBean != null) {
                    otherTwoSetBean.OColorType = otherOColorType;
                    SaveOtherData();
                }
            }
        }

        /// <summary>
        /// Same structure as InitOFont, but it drives the separate T-colour border set and writes
        /// TColorType, so the two colour groups are chosen and saved independently.
        /// </summary>
        private void InitTFont(int type, bool isMine) {
            if (isMine) {
                // Stored before the switch, so, as in InitOFont, a value outside 1–5 is still
                // persisted without any border change.
                mineTColorType = type;
                switch (type) {
                    // Exactly one True border among the five pairs becomes visible; for example,
                    // type 5 shows BrMineTFontBg5True and hides BrMineTFontBg5False.
                    case 1: {
                            SetBg(true, BrMineTFontBg1True);
                            SetBg(false, BrMineTFontBg1False);
                            SetBg(false, BrMineTFontBg2True);
                            SetBg(true, BrMineTFontBg2False);
                            SetBg(false, BrMineTFontBg3True);
                            SetBg(true, BrMineTFontBg3False);
                            SetBg(false, BrMineTFontBg4True);
                            SetBg(true, BrMineTFontBg4False);
                            SetBg(false, BrMineTFontBg5True);
                            SetBg(true, BrMineTFontBg5False);
                            break;
                        }
                    case 2: {
                            SetBg(false, BrMineTFontBg1True);
                            SetBg(true, BrMineTFontBg1False);
                            SetBg(true, BrMineTFontBg2True);
                            SetBg(false, BrMineTFontBg2False);
                            SetBg(false, BrMineTFontBg3True);
                            SetBg(true, BrMineTFontBg3False);
                            SetBg(false, BrMineTFontBg4True);
                            SetBg(true, BrMineTFontBg4False);
                            SetBg(false, BrMineTFontBg5True);
                            SetBg(true, BrMineTFontBg5False);
                            break;
                        }
                    case 3: {
                            SetBg(false, BrMineTFontBg1True);
                            SetBg(true, BrMineTFontBg1False);
                            SetBg(false, BrMineTFontBg2True);
                            SetBg(true, BrMineTFontBg2False);
                            SetBg(true, BrMineTFontBg3True);
                            SetBg(false, BrMineTFontBg3False);
                            SetBg(false, BrMineTFontBg4True);
                            SetBg(true, BrMineTFontBg4False);
                            SetBg(false, BrMineTFontBg5True);
                            SetBg(true, BrMineTFontBg5False);
                            break;
                        }
                    case 4: {
                            SetBg(false, BrMineTFontBg1True);
                            SetBg(true, BrMineTFontBg1False);
                            SetBg(false, BrMineTFontBg2True);
                            SetBg(true, BrMineTFontBg2False);
                            SetBg(false, BrMineTFontBg3True);
                            SetBg(true, BrMineTFontBg3False);
                            SetBg(true, BrMineTFontBg4True);
                            SetBg(false, BrMineTFontBg4False);
                            SetBg(false, BrMineTFontBg5True);
                            SetBg(true, BrMineTFontBg5False);
                            break;
                        }
                    case 5: {
                            SetBg(false, BrMineTFontBg1True);
                            SetBg(true, BrMineTFontBg1False);
                            SetBg(false, BrMineTFontBg2True);
                            SetBg(true, BrMineTFontBg2False);
                            SetBg(false, BrMineTFontBg3True);
                            SetBg(true, BrMineTFontBg3False);
                            SetBg(false, BrMineTFontBg4True);
                            SetBg(true, BrMineTFontBg4False);
                            SetBg(true, BrMineTFontBg5True);
                            SetBg(false, BrMineTFontBg5False);
                            break;
                        }
                }
                // Saves the whole own bean, so the T colour lands in storage next to the other
                // own-side values.
                if (mineTwoSetBean != null) {
                    mineTwoSetBean.TColorType = mineTColorType;
                    SaveMineData();
                }
            }
            else {
                // Mirror of the own branch for the other side's T-colour borders and
                // otherTColorType.
                otherTColorType = type;
                switch (type) {
                    case 1: {
                            SetBg(true, BrOtherTFontBg1True);
                            SetBg(false, BrOtherTFontBg1False);
                            SetBg(false, BrOtherTFontBg2True);
                            SetBg(true, BrOtherTFontBg2False);
                            SetBg(false, BrOtherTFontBg3True);
                            SetBg(true, BrOtherTFontBg3False);
                            SetBg(false, BrOtherTFontBg4True);
                            SetBg(true, BrOtherTFontBg4False);
                            SetBg(false, BrOtherTFontBg5True);
                            SetBg(true, BrOtherTFontBg5False);
                            break;
                        }
                    case 2: {
                            SetBg(false, BrOtherTFontBg1True);
                            SetBg(true, BrOtherTFontBg1False);
                            SetBg(true, BrOtherTFontBg2True);
                            SetBg(false, BrOtherTFontBg2False);
                            SetBg(false, BrOtherTFontBg3True);
                            SetBg(true, BrOtherTFontBg3False);
                            SetBg(false, BrOtherTFontBg4True);
                            SetBg(true, BrOtherTFontBg4False);
                            SetBg(false, BrOtherTFontBg5True);
                            SetBg(true, BrOtherTFontBg5False);
                            break;
                        }
                    case 3: {
                            SetBg(false, BrOtherTFontBg1True);
                            SetBg(true, BrOtherTFontBg1False);
                            SetBg(false, BrOtherTFontBg2True);
                            SetBg(true, BrOtherTFontBg2False);
                            SetBg(true, BrOtherTFontBg3True);
                            SetBg(false, BrOtherTFontBg3False);
                            SetBg(false, BrOtherTFontBg4True);
                            SetBg(true, BrOtherTFontBg4False);
                            SetBg(false, BrOtherTFontBg5True);
                            SetBg(true, BrOtherTFontBg5False);
                            break;
                        }
                    case 4: {
                            SetBg(false, BrOtherTFontBg1True);
                            SetBg(true, BrOtherTFontBg1False);
                            SetBg(false, BrOtherTFontBg2True);
                            SetBg(true, BrOtherTFontBg2False);
                            SetBg(false, BrOtherTFontBg3True);
                            SetBg(true, BrOtherTFontBg3False);
                            SetBg(true, BrOtherTFontBg4True);
                            SetBg(false, BrOtherTFontBg4False);
                            SetBg(false, BrOtherTFontBg5True);
                            SetBg(true, BrOtherTFontBg5False);
                            break;
                        }
                    case 5: {
                            SetBg(false, BrOtherTFontBg1True);
                            SetBg(true, BrOtherTFontBg1False);
                            SetBg(false, BrOtherTFontBg2True);
                            SetBg(true, BrOtherTFontBg2False);
                            SetBg(false, BrOtherTFontBg3True);
                            SetBg(true, BrOtherTFontBg3False);
                            SetBg(false, BrOtherTFontBg4True);
                            SetBg(true, BrOtherTFontBg4False);
                            SetBg(true, BrOtherTFontBg5True);
                            SetBg(false, BrOtherTFontBg5False);
                            break;
                        }
                }

                // Saves only "TwoOtherSet".
                if (otherTwoSetBean != null) {
                    otherTwoSetBean.TColorType = otherTColorType;
                    SaveOtherData();
                }
            }
        }

        /// <summary>
        /// Shows or hides one border of a True/False pair. Hidden, unlike Collapsed, keeps the
        /// border's layout slot, so switching a pair does not shift the surrounding layout.
        /// </summary>
        private void SetBg(bool isShow, Border? border) {
            if (isShow) {
                border.Visibility = System.Windows.Visibility.Visible;
            }
            else {
                border.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Applies either the selected or the unselected look to an option made of a border, its
        /// label and an image. InitArrange and InitShowType call it once per option, with exactly
        /// one option given true.
        /// </summary>
        private void SetBrBg(bool isSelect, Border? border, TextBlock? textBlock, Image? image) {
            if (isSelect) {
                // Selected look: tinted background, no outline, coloured label and a visible
                // image.
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                border.BorderBrush = null;
                border.BorderThickness = new Thickness(0);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#63B893");
                image.Visibility = System.Windows.Visibility.Visible;
            }
            else {
                // Unselected look: plain background, a 1-pixel outline whose colour is given in
                // ARGB form with an alpha prefix, dark label text, and the image collapsed so it
                // takes no layout space.
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new Thickness(1);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                image.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The arrangement handlers pass a fixed flag, so repeated clicks on the same border just
        /// restyle and store the same value again.
        /// </summary>
        private void BrHorizontal_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitArrange(false);
        }

        private void BrVertical_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitArrange(true);
        }

        /// <summary>
        /// Each background handler passes its option number; InitBgType both repaints the choice
        /// and stores it.
        /// </summary>
        private void BrBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitBgType(1);
        }

        private void BrBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitBgType(2);
        }

        private void BrBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitBgType(3);
        }

        /// <summary>
        /// Own-side show handlers: each passes its fixed option number 1–3 with isMine true, and
        /// the choice is saved at once.
        /// </summary>
        private void BrMineShow1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(1, true);
        }

        private void BrMineShow2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(2, true);
        }

        private void BrMineShow3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(3, true);
        }

        /// <summary>
        /// Other-side show handlers pass the same numbers with isMine false, so the two sides keep
        /// separate show types.
        /// </summary>
        private void BrOtherShow1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(1, false);
        }

        private void BrOtherShow2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(2, false);
        }

        private void BrOtherShow3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitShowType(3, false);
        }

        /// <summary>
        /// Own-side O-colour handlers map each border 1–5 to the same number in InitOFont.
        /// </summary>
        private void BrMineOFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(1, true);
        }

        private void BrMineOFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(2, true);
        }

        private void BrMineOFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(3, true);
        }

        private void BrMineOFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(4, true);
        }

        private void BrMineOFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(5, true);
        }

        /// <summary>
        /// Other-side O-colour handlers use the same numbering with isMine false.
        /// </summary>
        private void BrOtherOFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(1, false);
        }

        private void BrOtherOFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(2, false);
        }

        private void BrOtherOFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(3, false);
        }

        private void BrOtherOFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(4, false);
        }

        private void BrOtherOFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitOFont(5, false);
        }

        /// <summary>
        /// Own-side T-colour handlers map each border 1–5 to InitTFont.
        /// </summary>
        private void BrMineTFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(1, true);
        }

        private void BrMineTFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(2, true);
        }

        private void BrMineTFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(3, true);
        }

        private void BrMineTFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(4, true);
        }

        private void BrMineTFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(5, true);
        }

        /// <summary>
        /// Other-side T-colour handlers; like the others, they save immediately through InitTFont.
        /// </summary>
        private void BrOtherTFontBg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(1, false);
        }

        private void BrOtherTFontBg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(2, false);
        }

        private void BrOtherTFontBg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(3, false);
        }

        private void BrOtherTFontBg4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(4, false);
        }

        private void BrOtherTFontBg5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InitTFont(5, false);
        }

        /// <summary>
        /// Saves the own presenter name from TbMineName into the bean and stores the bean, then
        /// shows a tip. This is the only path that writes the typed name.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var text = TbMineName.Text;
            if (mineTwoSetBean != null) {
                // Only Presenter changes; the font size and option values already on the bean are
                // kept as they are.
                mineTwoSetBean.Presenter = text;
            }
            else {
                // The fallback bean takes the typed name plus the current field values for size
                // and options.
                mineTwoSetBean = new TwoSetBean(text, "简体中文", "zh-CN", "英语（美国）", "en", "双语会议", 22, mineFontType,
                    mineShowType, mineOColorType, mineTColorType);
            }
            // Same serialization and key as SaveMineData, written inline here.
            var twoMineSet = JsonConvert.SerializeObject(mineTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoMineSet", twoMineSet);
            OftenUtlis.ShowTips("保存我方发言人成功");
        }

        /// <summary>
        /// Saves the other presenter name from TbOtherName into the other bean and stores it under
        /// "TwoOtherSet", then shows a tip.
        /// </summary>
        private void Border_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var text = TbOtherName.Text;
            if (otherTwoSetBean != null) {
                otherTwoSetBean.Presenter = text;
            }
            else {
                // Fallback for the other side, built from the typed name and the current other*
                // field values.
                otherTwoSetBean = new TwoSetBean(text, "英语（美国）", "en-US", "简体中文", "zh-Hans", "双语会议", 22, otherFontType,
                    otherShowType, otherOColorType, otherTColorType);
            }
            var twoOtherSet = JsonConvert.SerializeObject(otherTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoOtherSet", twoOtherSet);
            OftenUtlis.ShowTips("保存对方发言人成功");
        }

        /// <summary>
        /// Saves the own font size typed in TbMineSize. For example, "40" is stored as FontType 40,
        /// "60" shows a tip and saves nothing, and "abc" returns silently.
        /// </summary>
        private void Border_MouseLeftButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Text that does not parse as an int ends the handler with no message and no save.
            if (!int.TryParse(TbMineSize.Text, out var fontType)) {
                return;
            }
            // Values above 56 are refused with a tip and no save; the check uses a strict
            // greater-than, so 56 itself is accepted.
            if (fontType > 56) {
                OftenUtlis.ShowTips("字体大小最大不能超过56");
                return;
            }
            // Only FontType changes on an existing bean; the remaining values are kept.
            if (mineTwoSetBean != null) {
                mineTwoSetBean.FontType = fontType;
            }
            else {
                mineTwoSetBean = new TwoSetBean("", "简体中文", "zh-CN", "英语（美国）", "en", "双语会议", 22, 16,
                    3, 1, 2);
            }
            // Stores the whole own bean under the same key as SaveMineData.
            var twoMineSet = JsonConvert.SerializeObject(mineTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoMineSet", twoMineSet);
            OftenUtlis.ShowTips("保存我方字体大小成功");
        }

        /// <summary>
        /// Saves the other side's font size from TbOtherSize. Text that does not parse returns
        /// silently; a parsed value goes straight to FontType, with no upper-limit check in this
        /// handler.
        /// </summary>
        private void Border_MouseLeftButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (!int.TryParse(TbOtherSize.Text, out var fontType)) {
                return;
            }
            if (otherTwoSetBean != null) {
                otherTwoSetBean.FontType = fontType;
            }
            else {
                otherTwoSetBean = new TwoSetBean("", "英语（美国）", "en-US", "简体中文", "zh-Hans", "双语会议", 22,
                    16, 3, 1, 2);
            }
            // Stores the whole other bean under "TwoOtherSet" and then shows a tip.
            var twoOtherSet = JsonConvert.SerializeObject(otherTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoOtherSet", twoOtherSet);
            OftenUtlis.ShowTips("保存对方字体大小成功");
        }


        /// <summary>
        /// Serializes the entire own bean with JsonUtil.Settings and overwrites "TwoMineSet", so
        /// each call persists every own-side value currently on the bean, not only the one just
        /// changed.
        /// </summary>
        private void SaveMineData() {
            var twoMineSet = JsonConvert.SerializeObject(mineTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoMineSet", twoMineSet);
        }

        /// <summary>
        /// Counterpart for the other side: serializes the whole other bean and overwrites
        /// "TwoOtherSet".
        /// </summary>
        private void SaveOtherData() {
            var twoOtherSet = JsonConvert.SerializeObject(otherTwoSetBean, JsonUtil.Settings);
            AppStorage.Instance.Put("TwoOtherSet", twoOtherSet);
        }
    }
}
