/*
 * Lets the user choose caption settings for one side (left or right) of a live interview window:
 * font size, caption type, default row count, original and translation text colour, and speaker
 * name. The constructor picks a settings key from Config by side, then loads the stored record off
 * the UI thread and replays it into the view with isSet false, so loading neither notifies the
 * window nor saves anything. Click handlers call the same Set* methods with isSet true; these
 * update the selection visuals, forward most changes to the LiveInterviewWindow, and then persist
 * them through LiveSetManager under that key. Selection is shown either by restyling a
 * Border/TextBlock/Image triple through SetBtState or by swapping the visibility of paired
 * "True"/"False" borders.
 */
using Microsoft.Web.WebView2.Wpf;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.window;
using NAudio.Wave;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAppTest;
using WpfAppTest.Common;
using static WpfAppTest.Common.OftenUtils;
using Brush = System.Windows.Media.Brush;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using Image = System.Windows.Controls.Image;
using ImageSource = System.Windows.Media.ImageSource;
using Path = System.IO.Path;
using TextBox = System.Windows.Controls.TextBox;
using Thickness = System.Windows.Thickness;

namespace FentaLia.Control.LiveSetting
{
    /// <summary>
    /// LiveFontControl.xaml 的交互逻辑
    /// </summary>
    public partial class LiveFontControl
    {
        /// <summary>
        /// Background for a selected option button; SetBtState pairs it with BrFalse for the
        /// unselected case.
        /// </summary>
        private readonly Brush BrTrue = GetColorBrush("#1A0FE3BD");

        private readonly Brush BrFalse = GetColorBrush("#FFFAFAFA");
        /// <summary>
        /// Outline brush only given to unselected buttons; selected buttons get a null BorderBrush
        /// instead.
        /// </summary>
        private readonly Brush BdBrush = GetColorBrush("#4D000000");
        /// <summary>
        /// Selected buttons get zero border thickness and unselected ones 1, so only unselected
        /// options show an outline.
        /// </summary>
        private readonly Thickness TkTrue = new Thickness(0);
        private readonly Thickness TkFalse = new Thickness(1);
        /// <summary>
        /// Label foregrounds: TbTrue for the selected option's TextBlock, TbFalse for all the
        /// others in its group.
        /// </summary>
        private readonly Brush TbTrue = GetColorBrush("#FF0FE3BD");
        private readonly Brush TbFalse = GetColorBrush("#E6000000");
        /// <summary>
        /// Check icon loaded from the image folder under the application base directory when the
        /// control is created; unselected options have their Image.Source cleared to null rather
        /// than given a second picture.
        /// </summary>
        private readonly BitmapImage IgTrue = GetImgBitmap($"{AppDomain.CurrentDomain.BaseDirectory}/image/icon_select.png");

        /// <summary>
        /// Preview window that receives font size, caption type, colour and speaker changes, tagged
        /// with isLeft so it knows which side to update.
        /// </summary>
        private readonly LiveInterviewWindow liveInterviewWindow;
        /// <summary>
        /// Key for every LiveSetManager read and write; fixed once in the constructor from Config,
        /// so a later change to Config.LeftLiveType or RightLiveType does not affect a control that
        /// already exists.
        /// </summary>
        private readonly int FunctionId;
        /// <summary>
        /// Side this control edits; passed along on each call into liveInterviewWindow.
        /// </summary>
        private readonly bool isLeft;

        public LiveFontControl(bool isLeft, LiveInterviewWindow liveInterviewWindow)
        {
            // Must run before InitView, because InitView and the Set* methods touch the named XAML
            // elements it creates.
            InitializeComponent();
            this.liveInterviewWindow = liveInterviewWindow;
            this.isLeft = isLeft;
            // Left and right controls read and write separate stored records, picked by their own
            // Config value.
            if (isLeft)
            {
                FunctionId = Config.LeftLiveType;
            }
            else
            {
                FunctionId = Config.RightLiveType;
            }
            // InitView is async void, so the constructor returns before the stored settings arrive
            // and the view shows its XAML defaults until then.
            InitView();
        }

        /// <summary>
        /// Loads the saved settings for FunctionId and applies each one to the view without writing
        /// it back.
        /// </summary>
        private async void InitView()
        {
            LiveSetBean? liveSetBean = null;
            // GetData runs on a thread-pool thread; the await resumes on the captured UI context,
            // which the Set* calls below need because they change WPF controls.
            await Task.Run(() =>
            {
                liveSetBean = LiveSetManager.Instance.GetData(FunctionId);
            });
            // With no stored record nothing is applied and every option keeps its XAML default
            // look.
            if (liveSetBean != null)
            {
                int _fontSize = liveSetBean.FontSize;
                int _captionsType = liveSetBean.CaptionsType;
                int _defaultRow = liveSetBean.DefaultRow;
                int _defaultBackroud = liveSetBean.DefaultBackroud;
                int _originalColor = liveSetBean.OriginalColor;
                int _translationColor = liveSetBean.TranslationColor;
                string _spokesman = liveSetBean.Spokesman;
                // isSet is false on each call here, so these only change visuals: no window
                // update, no save and no toast.
                SetFontSizeView(_fontSize, false);
                SetCaptionsView(_captionsType, false);
                SetDefaultRowView(_defaultRow, false);
                SetOriginalColor(_originalColor, false);
                SetTranslateColor(_translationColor, false);
                SetSpokesman(_spokesman, false);
            }
        }

        /// <summary>
        /// Marks the button for one of the sizes 14, 16, 20, 24, 46 or 56 as selected and the other
        /// five as unselected; e.g. size 20 selects BrFont20 and clears BrFont14, 16, 24, 46 and
        /// 56.
        /// </summary>
        private async void SetFontSizeView(int size, bool isSet)
        {
            // A size outside the six cases matches no branch and leaves the buttons as they were,
            // but with isSet true it is still sent to the window and saved.
            switch (size)
            {
                case 14:
                    SetBtState(true, BrFont14, TbFont14, IgFont14);
                    SetBtState(false, BrFont16, TbFont16, IgFont16);
                    SetBtState(false, BrFont20, TbFont20, IgFont20);
                    SetBtState(false, BrFont24, TbFont24, IgFont24);
                    SetBtState(false, BrFont46, TbFont46, IgFont46);
                    SetBtState(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 16:
                    SetBtState(false, BrFont14, TbFont14, IgFont14);
                    SetBtState(true, BrFont16, TbFont16, IgFont16);
                    SetBtState(false, BrFont20, TbFont20, IgFont20);
                    SetBtState(false, BrFont24, TbFont24, IgFont24);
                    SetBtState(false, BrFont46, TbFont46, IgFont46);
                    SetBtState(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 20:
                    SetBtState(false, BrFont14, TbFont14, IgFont14);
                    SetBtState(false, BrFont16, TbFont16, IgFont16);
                    SetBtState(true, BrFont20, TbFont20, IgFont20);
                    SetBtState(false, BrFont24, TbFont24, IgFont24);
                    SetBtState(false, BrFont46, TbFont46, IgFont46);
                    SetBtState(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 24:
                    SetBtState(false, BrFont14, TbFont14, IgFont14);
                    SetBtState(false, BrFont16, TbFont16, IgFont16);
                    SetBtState(false, BrFont20, TbFont20, IgFont20);
                    SetBtState(true, BrFont24, TbFont24, IgFont24);
                    SetBtState(false, BrFont46, TbFont46, IgFont46);
                    SetBtState(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 46:
                    SetBtState(false, BrFont14, TbFont14, IgFont14);
                    SetBtState(false, BrFont16, TbFont16, IgFont16);
                    SetBtState(false, BrFont20, TbFont20, IgFont20);
                    SetBtState(false, BrFont24, TbFont24, IgFont24);
                    SetBtState(true, BrFont46, TbFont46, IgFont46);
                    SetBtState(false, BrFont56, TbFont56, IgFont56);
                    break;
                case 56:
                    SetBtState(false, BrFont14, TbFont14, IgFont14);
                    SetBtState(false, BrFont16, TbFont16, IgFont16);
                    SetBtState(false, BrFont20, TbFont20, IgFont20);
                    SetBtState(false, BrFont24, TbFont24, IgFont24);
                    SetBtState(false, BrFont46, TbFont46, IgFont46);
                    SetBtState(true, BrFont56, TbFont56, IgFont56);
                    break;
            }
            // The window is updated before the save is awaited, so the preview changes at once
            // however long persistence takes.
            if (isSet)
            {
                liveInterviewWindow.SetFontSize(size, isLeft);
                await LiveSetManager.Instance.SetFontSize(FunctionId, size);
            }
        }

        /// <summary>
        /// Caption type 1, 2 or 3 selects the Monolingual, MonolingualY or Bilingual button
        /// respectively; other values change no button but are still forwarded and saved when isSet
        /// is true.
        /// </summary>
        private async void SetCaptionsView(int type, bool isSet)
        {
            switch (type)
            {
                // Each case sets all three buttons, so exactly one of them looks selected
                // afterwards.
                case 1:
                    SetBtState(true, BrMonolingual, TbMonolingual, IgMonolingual);
                    SetBtState(false, BrMonolingualY, TbMonolingualY, IgMonolingualY);
                    SetBtState(false, BrBilingual, TbBilingual, IgBilingual);
                    break;
                case 2:
                    SetBtState(false, BrMonolingual, TbMonolingual, IgMonolingual);
                    SetBtState(true, BrMonolingualY, TbMonolingualY, IgMonolingualY);
                    SetBtState(false, BrBilingual, TbBilingual, IgBilingual);
                    break;
                case 3:
                    SetBtState(false, BrMonolingual, TbMonolingual, IgMonolingual);
                    SetBtState(false, BrMonolingualY, TbMonolingualY, IgMonolingualY);
                    SetBtState(true, BrBilingual, TbBilingual, IgBilingual);
                    break;
            }
            if (isSet)
            {
                liveInterviewWindow.SetCaptionsType(type, isLeft);
                await LiveSetManager.Instance.SetCaptions(FunctionId, type);
            }
        }

        /// <summary>
        /// Row count 1, 2 or 3 selects BrRow1, BrRow2 or BrRow3; e.g. rows 2 selects BrRow2 and
        /// clears BrRow1 and BrRow3.
        /// </summary>
        private async void SetDefaultRowView(int rows, bool isSet)
        {
            switch (rows)
            {
                case 1:
                    SetBtState(true, BrRow1, TbRow1, IgRow1);
                    SetBtState(false, BrRow2, TbRow2, IgRow2);
                    SetBtState(false, BrRow3, TbRow3, IgRow3);
                    break;
                case 2:
                    SetBtState(false, BrRow1, TbRow1, IgRow1);
                    SetBtState(true, BrRow2, TbRow2, IgRow2);
                    SetBtState(false, BrRow3, TbRow3, IgRow3);
                    break;
                case 3:
                    SetBtState(false, BrRow1, TbRow1, IgRow1);
                    SetBtState(false, BrRow2, TbRow2, IgRow2);
                    SetBtState(true, BrRow3, TbRow3, IgRow3);
                    break;
            }
            // Unlike the other settings, the row count is only saved here and is not pushed to
            // liveInterviewWindow.
            if (isSet)
            {
                await LiveSetManager.Instance.SetRows(FunctionId, rows);
            }
        }

        /// <summary>
        /// Each of the five original-text colour slots is a pair of borders, BrOrNFalse and
        /// BrOrNTrue; the chosen index shows its True border and hides its False one, while every
        /// other slot shows False and hides True.
        /// </summary>
        private async void SetOriginalColor(int type, bool isSet)
        {
            switch (type)
            {
                // Hidden rather than Collapsed keeps each border's layout space, so swapping a
                // pair does not shift the surrounding swatches.
                case 1:
                    BrOr1False.Visibility = Visibility.Hidden;
                    BrOr1True.Visibility = Visibility.Visible;
                    BrOr2False.Visibility = Visibility.Visible;
                    BrOr2True.Visibility = Visibility.Hidden;
                    BrOr3False.Visibility = Visibility.Visible;
                    BrOr3True.Visibility = Visibility.Hidden;
                    BrOr4False.Visibility = Visibility.Visible;
                    BrOr4True.Visibility = Visibility.Hidden;
                    BrOr5False.Visibility = Visibility.Visible;
                    BrOr5True.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    BrOr1False.Visibility = Visibility.Visible;
                    BrOr1True.Visibility = Visibility.Hidden;
                    BrOr2False.Visibility = Visibility.Hidden;
                    BrOr2True.Visibility = Visibility.Visible;
                    BrOr3False.Visibility = Visibility.Visible;
                    BrOr3True.Visibility = Visibility.Hidden;
                    BrOr4False.Visibility = Visibility.Visible;
                    BrOr4True.Visibility = Visibility.Hidden;
                    BrOr5False.Visibility = Visibility.Visible;
                    BrOr5True.Visibility = Visibility.Hidden;
                    break;
                case 3:
                    BrOr1False.Visibility = Visibility.Visible;
                    BrOr1True.Visibility = Visibility.Hidden;
                    BrOr2False.Visibility = Visibility.Visible;
                    BrOr2True.Visibility = Visibility.Hidden;
                    BrOr3False.Visibility = Visibility.Hidden;
                    BrOr3True.Visibility = Visibility.Visible;
                    BrOr4False.Visibility = Visibility.Visible;
                    BrOr4True.Visibility = Visibility.Hidden;
                    BrOr5False.Visibility = Visibility.Visible;
                    BrOr5True.Visibility = Visibility.Hidden;
                    break;
                case 4:
                    BrOr1False.Visibility = Visibility.Visible;
                    BrOr1True.Visibility = Visibility.Hidden;
                    BrOr2False.Visibility = Visibility.Visible;
                    BrOr2True.Visibility = Visibility.Hidden;
                    BrOr3False.Visibility = Visibility.Visible;
                    BrOr3True.Visibility = Visibility.Hidden;
                    BrOr4False.Visibility = Visibility.Hidden;
                    BrOr4True.Visibility = Visibility.Visible;
                    BrOr5False.Visibility = Visibility.Visible;
                    BrOr5True.Visibility = Visibility.Hidden;
                    break;
                case 5:
                    BrOr1False.Visibility = Visibility.Visible;
                    BrOr1True.Visibility = Visibility.Hidden;
                    BrOr2False.Visibility = Visibility.Visible;
                    BrOr2True.Visibility = Visibility.Hidden;
                    BrOr3False.Visibility = Visibility.Visible;
                    BrOr3True.Visibility = Visibility.Hidden;
                    BrOr4False.Visibility = Visibility.Visible;
                    BrOr4True.Visibility = Visibility.Hidden;
                    BrOr5False.Visibility = Visibility.Hidden;
                    BrOr5True.Visibility = Visibility.Visible;
                    break;
            }
            // The window receives only the colour index; turning the index into an actual brush
            // happens in SetOriginalBrush.
            if (isSet)
            {
                liveInterviewWindow.SetOriginalBrush(type, isLeft);
                await LiveSetManager.Instance.SetOriginalColor(FunctionId, type);
            }
        }

        /// <summary>
        /// Same paired-border scheme as SetOriginalColor, applied to the five BrTrNFalse/BrTrNTrue
        /// pairs for translation text colour; e.g. type 4 hides BrTr4False and shows BrTr4True.
        /// </summary>
        private async void SetTranslateColor(int type, bool isSet)
        {
            switch (type)
            {
                case 1:
                    BrTr1False.Visibility = Visibility.Hidden;
                    BrTr1True.Visibility = Visibility.Visible;
                    BrTr2False.Visibility = Visibility.Visible;
                    BrTr2True.Visibility = Visibility.Hidden;
                    BrTr3False.Visibility = Visibility.Visible;
                    BrTr3True.Visibility = Visibility.Hidden;
                    BrTr4False.Visibility = Visibility.Visible;
                    BrTr4True.Visibility = Visibility.Hidden;
                    BrTr5False.Visibility = Visibility.Visible;
                    BrTr5True.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    BrTr1False.Visibility = Visibility.Visible;
                    BrTr1True.Visibility = Visibility.Hidden;
                    BrTr2False.Visibility = Visibility.Hidden;
                    BrTr2True.Visibility = Visibility.Visible;
                    BrTr3False.Visibility = Visibility.Visible;
                    BrTr3True.Visibility = Visibility.Hidden;
                    BrTr4False.Visibility = Visibility.Visible;
                    BrTr4True.Visibility = Visibility.Hidden;
                    BrTr5False.Visibility = Visibility.Visible;
                    BrTr5True.Visibility = Visibility.Hidden;
                    break;
                case 3:
                    BrTr1False.Visibility = Visibility.Visible;
                    BrTr1True.Visibility = Visibility.Hidden;
                    BrTr2False.Visibility = Visibility.Visible;
                    BrTr2True.Visibility = Visibility.Hidden;
                    BrTr3False.Visibility = Visibility.Hidden;
                    BrTr3True.Visibility = Visibility.Visible;
                    BrTr4False.Visibility = Visibility.Visible;
                    BrTr4True.Visibility = Visibility.Hidden;
                    BrTr5False.Visibility = Visibility.Visible;
                    BrTr5True.Visibility = Visibility.Hidden;
                    break;
                case 4:
                    BrTr1False.Visibility = Visibility.Visible;
                    BrTr1True.Visibility = Visibility.Hidden;
                    BrTr2False.Visibility = Visibility.Visible;
                    BrTr2True.Visibility = Visibility.Hidden;
                    BrTr3False.Visibility = Visibility.Visible;
                    BrTr3True.Visibility = Visibility.Hidden;
                    BrTr4False.Visibility = Visibility.Hidden;
                    BrTr4True.Visibility = Visibility.Visible;
                    BrTr5False.Visibility = Visibility.Visible;
                    BrTr5True.Visibility = Visibility.Hidden;
                    break;
                case 5:
                    BrTr1False.Visibility = Visibility.Visible;
                    BrTr1True.Visibility = Visibility.Hidden;
                    BrTr2False.Visibility = Visibility.Visible;
                    BrTr2True.Visibility = Visibility.Hidden;
                    BrTr3False.Visibility = Visibility.Visible;
                    BrTr3True.Visibility = Visibility.Hidden;
                    BrTr4False.Visibility = Visibility.Visible;
                    BrTr4True.Visibility = Visibility.Hidden;
                    BrTr5False.Visibility = Visibility.Hidden;
                    BrTr5True.Visibility = Visibility.Visible;
                    break;
            }
            // As with the original colour, only the index 1–5 is passed to the window and stored.
            if (isSet)
            {
                liveInterviewWindow.SetTranslationBrush(type, isLeft);
                await LiveSetManager.Instance.SetTranslationColor(FunctionId, type);
            }
        }

        /// <summary>
        /// Applies the selected or unselected style to one option's border, label and check image;
        /// callers set the whole group so only one option stays selected.
        /// </summary>
        private void SetBtState(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            if (isSelect)
            {
                border.Background = BrTrue;
                // Clearing the brush together with zero thickness leaves the selected option
                // without any outline.
                border.BorderBrush = null;
                border.BorderThickness = TkTrue;
                textBlock.Foreground = TbTrue;
                image.Source = IgTrue;
            }
            else
            {
                border.Background = BrFalse;
                border.BorderBrush = BdBrush;
                border.BorderThickness = TkFalse;
                textBlock.Foreground = TbFalse;
                // Removing the image source hides the check mark on unselected options.
                image.Source = null;
            }
        }

        /// <summary>
        /// Shows a speaker name in TbName and, when isSet is true, forwards it to the window, saves
        /// it and confirms with a toast.
        /// </summary>
        private async void SetSpokesman(string name,bool isSet)
        {
            // A null or empty name returns before anything changes, so a stored record with no
            // speaker leaves TbName's existing text in place during InitView.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            TbName.Text = name;
            if (isSet)
            {
                liveInterviewWindow.SetSpokesman(name, isLeft);
                await LiveSetManager.Instance.SetSpokesman(FunctionId, name);
                // The toast appears only after the save task completes, because it follows the
                // await.
                ShowToast("设置成功");
            }
        }

        /// <summary>
        /// Each click handler passes a fixed value with isSet true, so a click updates the visuals,
        /// the preview window (except for row count) and the stored record in one step.
        /// </summary>
        private void BrFont14_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(14, true);
        }

        private void BrFont16_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView (16, true);
        }

        private void BrFont20_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(20, true);
        }

        private void BrFont24_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(24, true);
        }

        private void BrFont46_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(46, true);
        }

        private void BrFont56_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFontSizeView(56, true);
        }

        /// <summary>
        /// Captions handlers map their buttons to types 1, 2 and 3 in the same order
        /// SetCaptionsView checks them.
        /// </summary>
        private void BrMonolingual_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetCaptionsView(1, true);
        }

        private void BrMonolingualY_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetCaptionsView(2, true);
        }

        private void BrBilingual_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetCaptionsView(3, true);
        }

        /// <summary>
        /// Row handlers pass 1 to 3; these values are only saved, not sent to the window.
        /// </summary>
        private void BrRow1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDefaultRowView(1, true);
        }

        private void BrRow2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDefaultRowView(2, true);
        }

        private void BrRow3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDefaultRowView(3, true);
        }

        /// <summary>
        /// Colour clicks are handled on the "False" borders, the variant shown for unselected
        /// swatches, and each passes its slot number 1–5.
        /// </summary>
        private void BrOr1False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(1, true);
        }

        private void BrOr2False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(2, true);
        }

        private void BrOr3False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(3, true);
        }

        private void BrOr4False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(4, true);
        }

        private void BrOr5False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetOriginalColor(5, true);
        }

        /// <summary>
        /// Translation colour handlers mirror the original colour ones, passing slots 1–5 to
        /// SetTranslateColor.
        /// </summary>
        private void BrTr1False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(1, true);
        }

        private void BrTr2False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(2, true);
        }

        private void BrTr3False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(3, true);
        }

        private void BrTr4False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(4, true);
        }

        private void BrTr5False_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTranslateColor(5, true);
        }

        /// <summary>
        /// Confirms the speaker name typed in TbName.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string name = TbName.Text;
            // An empty box shows a prompt toast and stops; the text is not trimmed, so a name made
            // only of spaces passes this check and is saved as typed.
            if (string.IsNullOrEmpty(name))
            {
                ShowToast("请输入名称");
                return;
            }
            // isSet true here is the only path that writes the speaker name, since InitView calls
            // SetSpokesman with false.
            SetSpokesman(name, true);
        }
    }
}
