/*
 * Builds a settings panel that restores five stored options plus a role text when constructed and
 * lets the user change them. ShowType, BgType, OFontType and TFontType each drive a group of
 * clickable borders that behaves like a radio set. Clicking a border calls that group's Init
 * method, which restyles every border in the group and writes the chosen number straight back to
 * AppStorage. The same Init methods restore the state at load, so loading and clicking share one
 * code path. Font size and the MeetRole text are only displayed at load and are stored only when
 * their save borders are clicked and the input passes validation.
 */
using System.Windows;
using System.Windows.Controls;
using SOLVODEX_MEET.Utils;
using QualaRio.Utils;

namespace FentaLia.Control.Interview
{
    public partial class InterviewFontControl : UserControl
    {
        public InterviewFontControl()
        {
            // InitializeComponent must run first, because TbSize, TbContent and all Br*, Tb* and
            // Ig* elements used below are created by it.
            InitializeComponent();

            // Each key is read with the second argument as its fallback value: 16 for FontSize, 3
            // for ShowType, 1 for BgType, 1 for OFontType, 2 for TFontType and an empty string for
            // MeetRole.
            int fontSize = AppStorage.Instance.Get("FontSize", 16);
            // The stored size is only shown here; it is not applied or validated until
            // Border_MouseLeftButtonDown saves it.
            TbSize.Text = fontSize.ToString();

            int showType = AppStorage.Instance.Get("ShowType", 3);
            // Each Init call below also calls Put, so the value that was read, fallback included,
            // is written back during construction.
            InitShowType(showType);

            int bgType = AppStorage.Instance.Get("BgType", 1);
            InitBgType(bgType);

            int oType = AppStorage.Instance.Get("OFontType", 1);
            InitOFont(oType);

            int tType = AppStorage.Instance.Get("TFontType", 2);
            InitTFont(tType);

            string content = AppStorage.Instance.Get("MeetRole", "");
            TbContent.Text = content;
        }

        /// <summary>
        /// Marks one of the three show cards as selected with SetBrBg(true) and resets the other
        /// two, so exactly one card looks selected for types 1 to 3. Any other number matches no
        /// case and leaves the cards as they are.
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
                    SetBrBg(true, BrShow2, TbShow2, IgShow2);

                    SetBrBg(false, BrShow1, TbShow1, IgShow1);
                    SetBrBg(false, BrShow3, TbShow3, IgShow3);
                    break;
                case 3:
                    SetBrBg(true, BrShow3, TbShow3, IgShow3);

                    SetBrBg(false, BrShow1, TbShow1, IgShow1);
                    SetBrBg(false, BrShow2, TbShow2, IgShow2);
                    break;
            }
            // Put runs after the switch whether or not a case matched, so an out-of-range number
            // is still stored.
            AppStorage.Instance.Put("ShowType", type);
        }

        /// <summary>
        /// Each background option has a True and a False border. The chosen option shows its True
        /// border and hides its False border, and every other option does the reverse. For example,
        /// type 2 leaves only BrBg2True and the False borders of options 1 and 3 visible.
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
            AppStorage.Instance.Put("BgType", type);
        }

        /// <summary>
        /// Applies the same True/False pair pattern across five OFont pairs. For example, type 4
        /// shows BrOFontBg4True and the False borders of options 1, 2, 3 and 5, and hides the rest.
        /// Numbers outside 1 to 5 change no borders but are still stored.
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
            AppStorage.Instance.Put("OFontType", type);
        }

        /// <summary>
        /// Mirrors InitOFont over the BrTFontBg pairs and stores the result under TFontType; on
        /// load the constructor falls back to 2 here, not 1.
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
            AppStorage.Instance.Put("TFontType", type);
        }

        /// <summary>
        /// Hidden is used rather than Collapsed, so a hidden border keeps its layout space and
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
        /// Toggles one show card between its selected and unselected look. Selected means a filled
        /// background, a null border brush with zero thickness, the accent text colour and a
        /// visible image. Unselected restores a 1-pixel outline and the neutral colours, and
        /// collapses the image so it frees its space, unlike SetBg.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            if (isSelect)
            {
                // ColorToBrush is called on every toggle, so each call assigns freshly requested
                // brushes rather than shared resources.
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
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

        #region 显示模式
        /// <summary>
        /// Show handlers pass only their fixed option number; InitShowType does the restyling and
        /// storing, so a click takes effect and is saved at once with no separate save step.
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
        #endregion

        #region 背景色
        /// <summary>
        /// The numbers 1 to 3 match the cases in InitBgType; a handler wired to a number with no
        /// case would store it without changing any border.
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
        #endregion

        #region 字体颜色
        /// <summary>
        /// Each handler maps to the BrOFontBg pair with the same number, and the choice is
        /// persisted immediately through InitOFont.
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
        #endregion

        #region 翻译颜色
        /// <summary>
        /// Each handler maps to the BrTFontBg pair with the same number, and the choice is
        /// persisted immediately through InitTFont.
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
        #endregion

        /// <summary>
        /// Save handler for the font size typed into TbSize.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int fontSize;
            // TryParse fails on empty or non-numeric text such as "abc" or "16px", and the method
            // then returns silently without showing a tip or saving.
            if (!int.TryParse(TbSize.Text.ToString(), out fontSize))
            {
                return;
            }
            // Only an upper bound is checked. "56" is saved, while "57" shows a tip and is not
            // saved; "0" or "-3" pass this check and are stored.
            if (fontSize > 56)
            {
                OftenUtlis.ShowTips("字体大小最大不能超过56", 0, "");
                return;
            }
            // The saved value is what the constructor puts into TbSize the next time the control
            // is created.
            AppStorage.Instance.Put("FontSize", fontSize);
            OftenUtlis.ShowTips("字体大小保存成功", 0, "");
        }

        /// <summary>
        /// Save handler for the role text typed into TbContent.
        /// </summary>
        private void Border_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string content = TbContent.Text.ToString();
            // IsNullOrEmpty rejects only "" (or null), so whitespace-only text such as "   "
            // passes and is saved.
            if (string.IsNullOrEmpty(content))
            {
                OftenUtlis.ShowTips("请先填写内容后再保存", 0, "");
                return;
            }
            // Writes under the same MeetRole key that the constructor reads back into TbContent.
            SOLVODEX_MEET.Utils.AppStorage.Instance.Put("MeetRole", content);
            OftenUtlis.ShowTips("角色设置保存成功", 0, "");
        }
    }
}
