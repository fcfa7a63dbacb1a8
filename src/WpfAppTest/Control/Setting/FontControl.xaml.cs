/*
 * Drives a settings panel for caption display: font size, caption layout, default row count,
 * background, and the colors of the original and translated text. On construction the saved
 * settings are read off the UI thread, and each value is passed to its Set* method. That method
 * restyles the matching group of option controls and then writes the value back through
 * SetBasicManager.Instance. Mouse clicks on the option borders call the same Set* methods with
 * fixed numbers, so loading and clicking share one path. Caption-layout and background changes
 * also publish an EventSet on SimpleEventBus after their save finishes, marked with SetType 2 and
 * 1.
 */
namespace WpfAppTest.Control.Setting
{
    using FentaLia.Common;
    using FentaLia.Model;
    using FentaLia.Sqlite;
    using FentaLia.SqliteBean;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WpfAppTest.Common;

    /// <summary>
    /// FontControl.xaml 的交互逻辑
    /// </summary>
    public partial class FontControl : UserControl
    {
        /// <summary>
        /// Order matters here: InitializeComponent assigns the named XAML elements (brFont14,
        /// brBg1True and so on) that InitView and every Set* method write to, so it must run before
        /// InitView.
        /// </summary>
        public FontControl()
        {
            InitializeComponent();
            // InitView is async void, so the constructor returns before the settings arrive; until
            // the await completes the controls show whatever the XAML defines.
            InitView();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        private async void InitView()
        {
            // Starts as null so that a load returning nothing leaves every control untouched and
            // nothing is saved or published.
            SetBasicBean setBasic = null;
            // The read runs on a thread-pool thread so the settings lookup does not block the
            // dispatcher; the await resumes on the WPF dispatcher's context, which the code below
            // needs because it sets properties on UI elements.
            await Task.Run(() =>
            {
                setBasic = SetBasicManager.Instance.GetData();
            });
            // With no settings record, no option is marked selected and none of the Set* methods
            // run.
            if (setBasic != null)
            {
                int fontSize = setBasic.FontSize;
                int captionsType = setBasic.CaptionsType;
                int defaultRow = setBasic.DefaultRow;
                int defaultBack = setBasic.DefaultBackroud;
                int originalColor = setBasic.OriginalColor;
                int translationsColor = setBasic.TranslationColor;
                // Each call is fire-and-forget: it restyles at once, then saves the value it was
                // given back to the store. Opening the panel therefore rewrites every loaded
                // setting and also publishes the caption-layout and background events as their
                // saves finish. Example: a stored FontSize of 20 marks the 20 button selected,
                // unmarks the other five and saves 20 again.
                SetFontSizeView(fontSize);
                SetCaptionsView(captionsType);
                SetDefaultRowView(defaultRow);
                SetBg(defaultBack);
                SetOriginalColor(originalColor);
                SetTranslateColor(translationsColor);
            }
        }

        /// <summary>
        /// 设置字体显示
        /// </summary>
        /// <param name="size"></param>
        private async void SetFontSizeView(int size)
        {
            // Each case styles exactly one of the six size buttons selected and the other five
            // unselected, so the panel shows a single choice. A size other than 14, 16, 20, 24, 46
            // or 56 matches no case: the buttons keep their previous styling, but the size is
            // still saved below.
            switch (size)
            {
                // Each case lists all six buttons, so adding a size means adding its row to every
                // case as well as a new case.
                case 14:
                    SetBtState(true, brFont14, tbFont14, igFont14);
                    SetBtState(false, brFont16, tbFont16, igFont16);
                    SetBtState(false, brFont20, tbFont20, igFont20);
                    SetBtState(false, brFont24, tbFont24, igFont24);
                    SetBtState(false, brFont46, tbFont46, igFont46);
                    SetBtState(false, brFont56, tbFont56, igFont56);
                    break;
                case 16:
                    SetBtState(false, brFont14, tbFont14, igFont14);
                    SetBtState(true, brFont16, tbFont16, igFont16);
                    SetBtState(false, brFont20, tbFont20, igFont20);
                    SetBtState(false, brFont24, tbFont24, igFont24);
                    SetBtState(false, brFont46, tbFont46, igFont46);
                    SetBtState(false, brFont56, tbFont56, igFont56);
                    break;
                case 20:
                    SetBtState(false, brFont14, tbFont14, igFont14);
                    SetBtState(false, brFont16, tbFont16, igFont16);
                    SetBtState(true, brFont20, tbFont20, igFont20);
                    SetBtState(false, brFont24, tbFont24, igFont24);
                    SetBtState(false, brFont46, tbFont46, igFont46);
                    SetBtState(false, brFont56, tbFont56, igFont56);
                    break;
                case 24:
                    SetBtState(false, brFont14, tbFont14, igFont14);
                    SetBtState(false, brFont16, tbFont16, igFont16);
                    SetBtState(false, brFont20, tbFont20, igFont20);
                    SetBtState(true, brFont24, tbFont24, igFont24);
                    SetBtState(false, brFont46, tbFont46, igFont46);
                    SetBtState(false, brFont56, tbFont56, igFont56);
                    break;
                case 46:
                    SetBtState(false, brFont14, tbFont14, igFont14);
                    SetBtState(false, brFont16, tbFont16, igFont16);
                    SetBtState(false, brFont20, tbFont20, igFont20);
                    SetBtState(false, brFont24, tbFont24, igFont24);
                    SetBtState(true, brFont46, tbFont46, igFont46);
                    SetBtState(false, brFont56, tbFont56, igFont56);
                    break;
                case 56:
                    SetBtState(false, brFont14, tbFont14, igFont14);
                    SetBtState(false, brFont16, tbFont16, igFont16);
                    SetBtState(false, brFont20, tbFont20, igFont20);
                    SetBtState(false, brFont24, tbFont24, igFont24);
                    SetBtState(false, brFont46, tbFont46, igFont46);
                    SetBtState(true, brFont56, tbFont56, igFont56);
                    break;
            }

            // The save comes after the restyle, so the buttons change even while the save is
            // pending. Because the method is async void, an exception from the save is raised on
            // the dispatcher context rather than returned to the caller.
            await SetBasicManager.Instance.SetFontSize(size);
        }

        /// <summary>
        /// 设置字幕显示
        /// </summary>
        /// <param name="type"></param>
        private async void SetCaptionsView(int type)
        {
            // Values 1, 2 and 3 select the brMonolingual, brMonolingualY and brBilingual groups in
            // that order. Any other value leaves the buttons as they were, but it is still saved
            // and the event below is still published.
            switch (type)
            {
                case 1:
                    SetBtState(true, brMonolingual, tbMonolingual, igMonolingual);
                    SetBtState(false, brMonolingualY, tbMonolingualY, igMonolingualY);
                    SetBtState(false, brBilingual, tbBilingual, igBilingual);
                    break;
                case 2:
                    SetBtState(false, brMonolingual, tbMonolingual, igMonolingual);
                    SetBtState(true, brMonolingualY, tbMonolingualY, igMonolingualY);
                    SetBtState(false, brBilingual, tbBilingual, igBilingual);
                    break;
                case 3:
                    SetBtState(false, brMonolingual, tbMonolingual, igMonolingual);
                    SetBtState(false, brMonolingualY, tbMonolingualY, igMonolingualY);
                    SetBtState(true, brBilingual, tbBilingual, igBilingual);
                    break;
            }

            // Awaited before publishing, so the EventSet goes out only after this save has
            // completed.
            await SetBasicManager.Instance.SetCaptionsType(type);
            // SetType 2 marks a caption-layout change; SetBg sends the same message type with
            // SetType 1, so subscribers tell the two apart by that number alone.
            SimpleEventBus.Publish(new EventSet
            {
                IsSend = true,
                SetType = 2
            });
        }

        /// <summary>
        /// 默认行数设置
        /// </summary>
        /// <param name="rows"></param>
        private async void SetDefaultRowView(int rows)
        {
            // Rows 1 to 3 map to the brRow1 to brRow3 groups; an unmatched value changes no
            // styling but is still saved.
            switch (rows)
            {
                case 1:
                    SetBtState(true, brRow1, tbRow1, igRow1);
                    SetBtState(false, brRow2, tbRow2, igRow2);
                    SetBtState(false, brRow3, tbRow3, igRow3);
                    break;
                case 2:
                    SetBtState(false, brRow1, tbRow1, igRow1);
                    SetBtState(true, brRow2, tbRow2, igRow2);
                    SetBtState(false, brRow3, tbRow3, igRow3);
                    break;
                case 3:
                    SetBtState(false, brRow1, tbRow1, igRow1);
                    SetBtState(false, brRow2, tbRow2, igRow2);
                    SetBtState(true, brRow3, tbRow3, igRow3);
                    break;
            }

            // Unlike caption type and background, the row count publishes no EventSet after
            // saving.
            await SetBasicManager.Instance.SetDefaultRow(rows);
        }

        /// <summary>
        /// 背景色设置
        /// </summary>
        /// <param name="type"></param>
        private async void SetBg(int type)
        {
            // Each background option is drawn as a pair of elements, a False look and a True look,
            // and every case makes exactly one of each pair Visible. Collapsed, rather than
            // Hidden, removes the inactive element from layout instead of only making it
            // invisible.
            switch (type)
            {
                // Example: type 1 shows brBg1True, brBg2False and brBg3False and collapses the
                // other three, so option 1 alone looks selected.
                case 1:
                    brBg1False.Visibility = System.Windows.Visibility.Collapsed;
                    brBg1True.Visibility = System.Windows.Visibility.Visible;
                    brBg2False.Visibility = System.Windows.Visibility.Visible;
                    brBg2True.Visibility = System.Windows.Visibility.Collapsed;
                    brBg3False.Visibility = System.Windows.Visibility.Visible;
                    brBg3True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    brBg1False.Visibility = System.Windows.Visibility.Visible;
                    brBg1True.Visibility = System.Windows.Visibility.Collapsed;
                    brBg2False.Visibility = System.Windows.Visibility.Collapsed;
                    brBg2True.Visibility = System.Windows.Visibility.Visible;
                    brBg3False.Visibility = System.Windows.Visibility.Visible;
                    brBg3True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 3:
                    brBg1False.Visibility = System.Windows.Visibility.Visible;
                    brBg1True.Visibility = System.Windows.Visibility.Collapsed;
                    brBg2False.Visibility = System.Windows.Visibility.Visible;
                    brBg2True.Visibility = System.Windows.Visibility.Collapsed;
                    brBg3False.Visibility = System.Windows.Visibility.Collapsed;
                    brBg3True.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

            // As with caption type, the publish waits for the save; SetType 1 marks this as a
            // background change.
            await SetBasicManager.Instance.SetDefaultBackroud(type);
            SimpleEventBus.Publish(new EventSet
            {
                IsSend = true,
                SetType = 1
            });
        }

        /// <summary>
        /// 原字颜色设置
        /// </summary>
        /// <param name="type"></param>
        private async void SetOriginalColor(int type)
        {
            // Uses the same paired-visibility scheme as SetBg across five swatches: for type n,
            // brOrnTrue is the only True element shown and brOrnFalse the only False element
            // hidden. A value outside 1 to 5 changes nothing on screen but is still saved.
            switch (type)
            {
                case 1:
                    brOr1False.Visibility = System.Windows.Visibility.Collapsed;
                    brOr1True.Visibility = System.Windows.Visibility.Visible;
                    brOr2False.Visibility = System.Windows.Visibility.Visible;
                    brOr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr3False.Visibility = System.Windows.Visibility.Visible;
                    brOr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr4False.Visibility = System.Windows.Visibility.Visible;
                    brOr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr5False.Visibility = System.Windows.Visibility.Visible;
                    brOr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    brOr1False.Visibility = System.Windows.Visibility.Visible;
                    brOr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr2False.Visibility = System.Windows.Visibility.Collapsed;
                    brOr2True.Visibility = System.Windows.Visibility.Visible;
                    brOr3False.Visibility = System.Windows.Visibility.Visible;
                    brOr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr4False.Visibility = System.Windows.Visibility.Visible;
                    brOr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr5False.Visibility = System.Windows.Visibility.Visible;
                    brOr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 3:
                    brOr1False.Visibility = System.Windows.Visibility.Visible;
                    brOr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr2False.Visibility = System.Windows.Visibility.Visible;
                    brOr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr3False.Visibility = System.Windows.Visibility.Collapsed;
                    brOr3True.Visibility = System.Windows.Visibility.Visible;
                    brOr4False.Visibility = System.Windows.Visibility.Visible;
                    brOr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr5False.Visibility = System.Windows.Visibility.Visible;
                    brOr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 4:
                    brOr1False.Visibility = System.Windows.Visibility.Visible;
                    brOr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr2False.Visibility = System.Windows.Visibility.Visible;
                    brOr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr3False.Visibility = System.Windows.Visibility.Visible;
                    brOr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr4False.Visibility = System.Windows.Visibility.Collapsed;
                    brOr4True.Visibility = System.Windows.Visibility.Visible;
                    brOr5False.Visibility = System.Windows.Visibility.Visible;
                    brOr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 5:
                    brOr1False.Visibility = System.Windows.Visibility.Visible;
                    brOr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr2False.Visibility = System.Windows.Visibility.Visible;
                    brOr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr3False.Visibility = System.Windows.Visibility.Visible;
                    brOr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr4False.Visibility = System.Windows.Visibility.Visible;
                    brOr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brOr5False.Visibility = System.Windows.Visibility.Collapsed;
                    brOr5True.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

            // Like the row count, the original-text color publishes no EventSet after saving.
            await SetBasicManager.Instance.SetOriginalColor(type);
        }

        /// <summary>
        /// 翻译颜色设置
        /// </summary>
        /// <param name="type"></param>
        private async void SetTranslateColor(int type)
        {
            // Mirrors SetOriginalColor with the brTr pairs: type n shows brTrnTrue and the False
            // looks of the other four. An out-of-range value keeps the current look but is still
            // saved.
            switch (type)
            {
                case 1:
                    brTr1False.Visibility = System.Windows.Visibility.Collapsed;
                    brTr1True.Visibility = System.Windows.Visibility.Visible;
                    brTr2False.Visibility = System.Windows.Visibility.Visible;
                    brTr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr3False.Visibility = System.Windows.Visibility.Visible;
                    brTr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr4False.Visibility = System.Windows.Visibility.Visible;
                    brTr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr5False.Visibility = System.Windows.Visibility.Visible;
                    brTr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    brTr1False.Visibility = System.Windows.Visibility.Visible;
                    brTr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr2False.Visibility = System.Windows.Visibility.Collapsed;
                    brTr2True.Visibility = System.Windows.Visibility.Visible;
                    brTr3False.Visibility = System.Windows.Visibility.Visible;
                    brTr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr4False.Visibility = System.Windows.Visibility.Visible;
                    brTr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr5False.Visibility = System.Windows.Visibility.Visible;
                    brTr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 3:
                    brTr1False.Visibility = System.Windows.Visibility.Visible;
                    brTr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr2False.Visibility = System.Windows.Visibility.Visible;
                    brTr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr3False.Visibility = System.Windows.Visibility.Collapsed;
                    brTr3True.Visibility = System.Windows.Visibility.Visible;
                    brTr4False.Visibility = System.Windows.Visibility.Visible;
                    brTr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr5False.Visibility = System.Windows.Visibility.Visible;
                    brTr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 4:
                    brTr1False.Visibility = System.Windows.Visibility.Visible;
                    brTr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr2False.Visibility = System.Windows.Visibility.Visible;
                    brTr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr3False.Visibility = System.Windows.Visibility.Visible;
                    brTr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr4False.Visibility = System.Windows.Visibility.Collapsed;
                    brTr4True.Visibility = System.Windows.Visibility.Visible;
                    brTr5False.Visibility = System.Windows.Visibility.Visible;
                    brTr5True.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 5:
                    brTr1False.Visibility = System.Windows.Visibility.Visible;
                    brTr1True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr2False.Visibility = System.Windows.Visibility.Visible;
                    brTr2True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr3False.Visibility = System.Windows.Visibility.Visible;
                    brTr3True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr4False.Visibility = System.Windows.Visibility.Visible;
                    brTr4True.Visibility = System.Windows.Visibility.Collapsed;
                    brTr5False.Visibility = System.Windows.Visibility.Collapsed;
                    brTr5True.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

            // No EventSet is published for the translation color either; only caption type and
            // background send one.
            await SetBasicManager.Instance.SetTranslationColor(type);
        }

        // 字体大小   

        private void boder_font14_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each font handler passes the literal size of its button. The number must match a
            // case in SetFontSizeView, or the buttons will not restyle even though the value is
            // saved.
            SetFontSizeView(14);
        }

        private void boder_font16_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(16);
        }

        private void boder_font20_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(20);
        }

        private void boder_font24_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(24);
        }

        private void boder_font46_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(46);
        }

        private void boder_font56_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(56);
        }

        //  字幕形式
        private void boder_monolingual_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The numbers 1, 2 and 3 must stay in step with the cases in SetCaptionsView, since
            // both this handler and the saved setting use the same code.
            SetCaptionsView(1);
        }

        private void boder_monolingual_y_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetCaptionsView(2);
        }

        private void boder_bilingual_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetCaptionsView(3);
        }

        // 行数选择

        private void boder_row1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Row handlers pass 1 to 3 to SetDefaultRowView; the number is both the case selector
            // and the value stored.
            SetDefaultRowView(1);
        }

        private void boder_row2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDefaultRowView(2);
        }

        private void boder_row3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDefaultRowView(3);
        }


        // 背景色

        private void boder_bg1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Background handlers pass 1 to 3; each click also triggers a SetType 1 publish once
            // the save completes.
            SetBg(1);
        }

        private void boder_bg2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetBg(2);
        }

        private void boder_bg3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetBg(3);
        }

        // 原字颜色

        private void boder_original1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Handler n passes n, which is both the stored color code and the index of the brOr
            // pair SetOriginalColor shows as selected.
            SetOriginalColor(1);
        }

        private void boder_original2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(2);
        }

        private void boder_original3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(3);
        }

        private void boder_original4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(4);
        }

        private void boder_original5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(5);
        }

        // 翻译颜色
        private void boder_translation1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Translation handlers follow the same numbering as the original-color ones, selecting
            // the brTr pair with the same index.
            SetTranslateColor(1);
        }

        private void boder_translation2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(2);
        }

        private void boder_translation3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(3);
        }

        private void boder_translation4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(4);
        }

        private void boder_translation5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(5);
        }

        /// <summary>
        /// 设置按钮状态
        /// </summary>
        private void SetBtState(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            // Callers restyle every button in a group on each change, so both branches set all
            // four visual properties. Leaving one out would let part of a selected look stay on a
            // button that was deselected.
            if (isSelect)
            {
                // Colors are #AARRGGBB strings. The selected background uses the same color as the
                // selected text, but with alpha 1A instead of FF, giving a faint tint behind a
                // fully opaque label.
                border.Background = OftenUtils.GetColorBrush("#1A0FE3BD");
                // Clearing the brush and zeroing the thickness removes the one-pixel outline that
                // the unselected branch draws.
                border.BorderBrush = null;
                border.BorderThickness = new System.Windows.Thickness(0);
                textBlock.Foreground = OftenUtils.GetColorBrush("#FF0FE3BD");
                // The check icon is loaded again from the image folder under the application base
                // directory each time a button is selected, rather than being cached here.
                image.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_select.png");
            }
            else
            {
                // The unselected look has a near-white background, a one-pixel black outline at
                // alpha 4D and label text in black at alpha E6.
                border.Background = OftenUtils.GetColorBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtils.GetColorBrush("#4D000000");
                border.BorderThickness = new System.Windows.Thickness(1);
                textBlock.Foreground = OftenUtils.GetColorBrush("#E6000000");
                // Setting Source to null removes the check mark; the Image element itself stays in
                // place.
                image.Source = null;
            }
        }
    }
}
