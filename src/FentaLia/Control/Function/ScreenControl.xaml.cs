/*
 * Drives a screen-translation panel. It fills the language and hotkey combo boxes, keeps the
 * chosen values in fields, and turns translation on and off by publishing open and close events on
 * SimpleEventBus. The constructor must run InitView before SetView, because SetView disables the
 * combo boxes that InitView fills. The isOpen field, which only SetView writes, gates both the
 * start/stop button and the region-select button. Hotkey and mode choices are written to
 * AppStorage as soon as they change, while the language pair is saved only when translation
 * starts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using SOLVODEX_MEET.Utils;
using QualaRio.Control;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Model;
using FentaLia.Model;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// ScreenControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Default language pair. InitView replaces it when a saved record for code 13 exists, and
        /// combo-box selections replace it after that.
        /// </summary>
        string fromName = "自动检测", fromKey = "auto";
        string toName = "中文", toKey = "zh";
        string key1 = "Alt", key2 = "T";
        bool isOpen;
        public ScreenControl()
        {
            InitializeComponent();
            InitView();
            // This restores only the visual state and the flag from storage; no OPEN_SCREEN event
            // is published here.
            bool open = AppStorage.Instance.Get<bool>("IsOpenScreen", false);
            SetView(open);
            bool chage = AppStorage.Instance.Get<bool>("ScreenModel", true);
            InitScreenModel(chage);
        }
        private void InitView()
        {
            CbFrom.ItemsSource = DataUtils.GetBaiduList(true);
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";
            CbTo.ItemsSource = DataUtils.GetBaiduList(false);
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";
            // When no record comes back, the field defaults above stay in effect, so the boxes
            // start on the auto key and zh.
            var list = UserUtils.GetLanRecord(13);
            if (list != null)
            {
                fromName = list.FromName;
                fromKey = list.FromKey;
                toName = list.ToName;
                toKey = list.ToKey;
            }
            CbFrom.SelectedValue = fromKey;
            CbTo.SelectedValue = toKey;
            CbKey1.ItemsSource = DataUtils.GetKey1List();
            CbKey1.SelectedValuePath = "Value";
            CbKey1.DisplayMemberPath = "Name";
            CbKey2.ItemsSource = DataUtils.GetKey2List();
            CbKey2.SelectedValuePath = "Value";
            CbKey2.DisplayMemberPath = "Name";
            // Stored hotkeys override the field defaults. Each fallback matches its field default,
            // so a first run shows Alt and T.
            key1 = AppStorage.Instance.Get<string>("ScreenKey1", "Alt");
            key2 = AppStorage.Instance.Get<string>("ScreenKey2", "T");
            CbKey1.SelectedValue = key1;
            CbKey2.SelectedValue = key2;
        }

        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem row = (CheckBoxItem)CbFrom.SelectedItem;
            // SelectedItem is null when no item matches the current value, so the previous name
            // and key are kept. The pair is held in memory only; StartScreen is what persists it.
            if (row != null)
            {
                fromName = row.Name;
                fromKey = row.Value;
            }
        }

        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem row = (CheckBoxItem)CbTo.SelectedItem;
            if (row != null)
            {
                toName = row.Name;
                toKey = row.Value;
            }
        }

        private void CbKey1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem row = (CheckBoxItem)CbKey1.SelectedItem;
            if (row != null)
            {
                // Unlike the language pair, a hotkey is written to storage at once.
                key1 = row.Value;
                AppStorage.Instance.Put("ScreenKey1", key1);
            }
        }

        private void CbKey2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem row = (CheckBoxItem)CbKey2.SelectedItem;
            if (row != null)
            {
                key2 = row.Value;
                AppStorage.Instance.Put("ScreenKey2", key2);
            }
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Region selection requires translation to be running first.
            if (!isOpen)
            {
                OftenUtlis.ShowTips("清先启动屏幕翻译后再进行选区");
                return;
            }
            var cutWindow = WindowXaml.CutWindow.Instance;
            // CutWindow is a shared instance, and WPF throws if ShowDialog is called on a window
            // that is already visible, so a second click while it is open does nothing.
            if (cutWindow.IsVisible == true)
            {
                return;
            }
            // ShowDialog blocks here until the selection window closes.
            cutWindow.ShowDialog();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stopping needs no login or balance check, so a running session can always be closed.
            if (isOpen)
            {
                SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = CommandType.CLOSE_SCREEN });
                SetView(false);
                return;
            }
            if (!UserUtils.IsLogin())
            {
                OftenUtlis.ShowTips("请登录后再使用");
                return;
            }
            // A true ScreenModel flag, which is also the default, starts at once. A false flag
            // requires IsCanUse(13) to pass; otherwise a top-up tip is shown and nothing starts.
            if (AppStorage.Instance.Get<bool>("ScreenModel", true))
            {
                StartScreen();
            }
            else
            {
                if (OftenUtlis.IsCanUse(13))
                {
                    StartScreen();
                }
                else
                {
                    OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
                }
            }
        }
        private void StartScreen()
        {
            LoadingOverlay.Show(LoadingGrid, "开始中...", 40);
            // The language pair and its label are serialized together with code 13 and stored
            // under LanRecordScreen. These writes happen before OPEN_SCREEN is published, so
            // storage already holds the current choices when the event goes out.
            var record = JsonConvert.SerializeObject(new LanRecordBean(fromName, fromKey, toName, toKey, "屏幕翻译", 13), JsonUtil.Settings);
            AppStorage.Instance.Put("LanRecordScreen", record);
            AppStorage.Instance.Put("ScreenKey1", key1);
            AppStorage.Instance.Put("ScreenKey2", key2);
            SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = CommandType.OPEN_SCREEN });
            // SetView also locks the combo boxes, so the saved pair and hotkeys cannot change
            // while translation runs.
            SetView(true);
            LoadingOverlay.Hide();
        }
        private void SetView(bool isOpen)
        {
            this.isOpen = isOpen;
            if (isOpen)
            {
                BrStart.Background = OftenUtlis.ColorToBrush("#EC7A27");
                TbStart.Text = "已开始";
                TbTips.Visibility = Visibility.Visible;
                CbFrom.IsEnabled = false;
                CbTo.IsEnabled = false;
                CbKey1.IsEnabled = false;
                CbKey2.IsEnabled = false;
            }
            else
            {
                BrStart.Background = OftenUtlis.ColorToBrush("#63B893");
                TbStart.Text = "开始屏幕翻译";
                TbTips.Visibility = Visibility.Hidden;
                CbFrom.IsEnabled = true;
                CbTo.IsEnabled = true;
                CbKey1.IsEnabled = true;
                CbKey2.IsEnabled = true;
            }
            // Persisted so that the constructor can restore the open state when the control is
            // next created.
            AppStorage.Instance.Put("IsOpenScreen", isOpen);
        }

        private void BrBz_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitScreenModel(true);
        }
        private void BrFf_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitScreenModel(false);
        }
        /// <summary>
        /// The flag decides which of the two option borders looks selected. It is persisted, so
        /// later start clicks read it from storage rather than from the UI.
        /// </summary>
        private void InitScreenModel(bool isFree)
        {
            if (isFree)
            {
                SetBrBg(true, BrBz, TbBz, IgBz);
                SetBrBg(false, BrFf, TbFf, IgFf);
            }
            else
            {
                SetBrBg(false, BrBz, TbBz, IgBz);
                SetBrBg(true, BrFf, TbFf, IgFf);
            }
            AppStorage.Instance.Put("ScreenModel", isFree);
        }
        /// <summary>
        /// Selected style: tinted background, no border, highlighted text and a visible image. The
        /// unselected style reverses all four, and Hidden keeps the image's layout space so the
        /// option does not shift.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock, Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                border.BorderBrush = null;
                border.BorderThickness = new Thickness(0, 0, 0, 0);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#63B893");
                image.Visibility = Visibility.Visible;
            }
            else
            {
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                textBlock.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                image.Visibility = Visibility.Hidden;
            }
        }
    }
}
