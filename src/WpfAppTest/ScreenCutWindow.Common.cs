/*
 * Runs a screen-region translation tool. It loads the saved language pair into two combo boxes and
 * registers two global hotkeys once the window handle exists. On the translate hotkey it captures
 * the stored screen area to a PNG, uploads it with the chosen languages and opens a
 * ShowImageWindow with the result. The isStart flag keeps one translation in flight at a time,
 * while showImage and selectAreaWindow track the single overlay and area picker so a button or
 * hotkey can close or reopen them. Closing the window unregisters both hotkeys.
 */
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Control;
using WpfAppTest.Control.Member;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.window;

namespace WpfAppTest;

/// <summary>
/// ScreenCutWindow.xaml 的交互逻辑
/// </summary>
public partial class ScreenCutWindow : Window
{
    /// <summary>
    /// Overlay with the last translation; while it is non-null, the translate hotkey closes it
    /// instead of starting a new capture.
    /// </summary>
    private ShowImageWindow? showImage;

    //截屏在窗口
    private ToolsControl toolsControl;

    //选择区域在窗口
    private SelectAreaWindow? selectAreaWindow;
    /// <summary>
    /// Ids returned by HotKeyUtils.Register, kept with IntPtr so WindowClosing can unregister the
    /// same hotkeys.
    /// </summary>
    private int altJId;
    private int altTId;

    private IntPtr IntPtr;
    /// <summary>
    /// Read in InitView and parsed by OnSourceInitialized into the translate hotkey.
    /// </summary>
    private String modifierKeyString;
    private String keyString;

    //请求翻译控制在线程并发
    private bool isStart = false;

    /// <summary>
    /// Defaults for the language pair; the combo box handlers overwrite them whenever a selection
    /// changes.
    /// </summary>
    private String fromName = "自动检测";
    private String fromKey = "auto";
    private String toName = "中文";
    private String toKey = "zh";

    public ScreenCutWindow(ToolsControl toolsControl)
    {
        InitializeComponent();
        this.toolsControl = toolsControl;
        InitView();
        Closing += new CancelEventHandler(WindowClosing);
    }

    /// <summary>
    /// Everything up to the first await runs inside the constructor, which is what makes the key
    /// strings available before OnSourceInitialized parses them.
    /// </summary>
    private async void InitView()
    {
        modifierKeyString = SettingTagUtils.GetKeyValue(Config.ModifierKey);
        keyString = SettingTagUtils.GetKeyValue(Config.Key);
        desc.Text = "实时翻译选中区域快捷键为 " + modifierKeyString + "+" + keyString;
        souce_lan.ItemsSource = OftenUtils.getImageTranslate(true);
        souce_lan.SelectedValuePath = "Value";
        souce_lan.DisplayMemberPath = "Name";
        target_lan.ItemsSource = OftenUtils.getImageTranslate(false);
        target_lan.SelectedValuePath = "Value";
        target_lan.DisplayMemberPath = "Name";

        LanRecordsBean lanRecordsBean = null;
        // The stored language record is read on a thread-pool thread; the fields are assigned
        // after the await, back on the UI thread.
        await Task.Run(delegate
        {
            lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.ScreenType);
        });

        if (lanRecordsBean != null)
        {
            fromName = lanRecordsBean.FromName;
            fromKey = lanRecordsBean.FromKey;
            toName = lanRecordsBean.ToName;
            toKey = lanRecordsBean.ToKey;
        }
        else
        {
            fromName = "自动检测";
            fromKey = "auto";
            toName = "中文";
            toKey = "zh";
        }

        // Setting SelectedValue raises SelectionChanged when a matching item exists, so the
        // handlers copy name and key again from that item.
        this.souce_lan.SelectedValue = fromKey;
        this.target_lan.SelectedValue = toKey;
    }

    private void WindowClosing(object? sender, CancelEventArgs e)
    {
        toolsControl?.setWinNull();

        // Unregisters with the same handle and ids stored in OnSourceInitialized.
        HotKeyUtils.Unregister(IntPtr, altJId);
        HotKeyUtils.Unregister(IntPtr, altTId);
    }

    private async Task CutImage()
    {
       
        try
        {

            // Deleting the old capture first means that when no area is stored or the area is too
            // large, no CUT.png exists. UpdateFile then stops at its Exists check instead of
            // uploading a stale image; File.Delete does nothing if the file is missing.
            File.Delete(Config.ScreenCutPath + "CUT.png");

            ScreenAreaBean? screenAreaBean = null;
            await Task.Run(delegate
            {
                screenAreaBean = ScreenAreaManager.Instance.GetData();
            });

            if (screenAreaBean != null)
            {
                int Width = (int)screenAreaBean.Width;
                int Height = (int)screenAreaBean.Height;
                int Left = (int)screenAreaBean.Left;
                int Top = (int)screenAreaBean.Top;

                // Either side above 4000 pixels is rejected; for example, a 4200x900 area shows
                // the toast and writes no file.
                if (Width > 4000 || Height > 4000)
                {
                    OftenUtils.ShowToast("宽高不能超过4000*4000");
                    return;
                }

                using (Bitmap bitmap = new Bitmap(Width, Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        int for_w = Width;
                        int for_h = Height;

                        // Copies the screen rectangle starting at (Left, Top) into the bitmap's
                        // origin, so the PNG covers exactly the stored area.
                        g.CopyFromScreen(Left, Top, 0, 0, new System.Drawing.Size(for_w, for_h));

                        bitmap.Save(Config.ScreenCutPath + "CUT.png", System.Drawing.Imaging.ImageFormat.Png);

                    }
                }
            }
        }
        catch (Exception ex)
        {
            OftenUtils.InsertLog("屏幕翻译截图异常", ex.ToString());
        }
    }

    /// <summary>
    /// 截图过后的翻译
    /// </summary>
    public async void UpdateFile()
    {
        // Drops the call while a translation is still running, so repeated hotkey presses do not
        // start parallel uploads.
        if (isStart)
        {
            return;
        }
        isStart = true;

        // The current language pair is saved before capturing, so InitView restores it the next
        // time the window opens.
        await LanRecordsManager.Instance.UpdateData(fromName,fromKey,toName,toKey,"",Contants.Screen, Config.ScreenType);

        await CutImage();

        FileInfo fileInfo = new FileInfo(Config.ScreenCutPath + "CUT.png");

        if (!fileInfo.Exists)
        {
            isStart = false;
            return;
        }

        // 5 * 1024 * 1024 is 5,242,880 bytes; a larger PNG is not uploaded.
        if (fileInfo.Length > 5 * 1024 * 1024)
        {
            OftenUtils.ShowToast("选区图片大小超过5MB限制");
            isStart = false;
            return;
        }

        // The language keys go into the query string alongside fixed paste and type parameters,
        // and the capture is posted as a file.
        BaseResponse<ScreenTranslateBean?>? response = await HttpUtils.BasePostFile<ScreenTranslateBean?>(
            HttpUrl.TranslateImage + "from=" + fromKey + "&to=" + toKey + "&paste=2&type=13",
            Config.ScreenCutPath + "CUT.png", true);
        if (response != null)
        {
            if (response.IsSucceed)
            {
                ScreenTranslateBean? result = response.Result;

                if (result != null)
                {
                    if (result.Data != null)
                    {
                        showImage = new ShowImageWindow(result);
                        showImage.Show();
                    }

                }
            }
            else
            {
                if (response.Message != null)
                {
                    // An error message containing Config.NoPoint opens the recharge dialog instead
                    // of a toast.
                    if (response.Message.Contains(Config.NoPoint))
                    {
                        goRechare();
                    }
                    else
                    {
                        OftenUtils.ShowToast(response.Message);
                    }
                }
            }
        }

        // Cleared here and before each early return so the next call can run.
        isStart = false;
    }

    private void goRechare()
    {
        new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false).ShowDialog();
    }

    /// <summary>
    /// Hotkeys are registered here because the window handle they bind to exists only once the
    /// source is initialized. A key string that cannot be parsed throws before either Register
    /// call, so it is logged and neither hotkey is registered.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        try
        {
            ModifierKeys modifierKey = (ModifierKeys)new ModifierKeysConverter().ConvertFromString(modifierKeyString);
            Key key = (Key)new KeyConverter().ConvertFromString(keyString);
            IntPtr = HotKeyUtils.GetIntPtr(this);

            //截图翻译
            altTId = HotKeyUtils.Register(IntPtr, modifierKey, key, async () =>
            {
                // The same hotkey toggles: a visible overlay is closed; otherwise the balance is
                // checked before a new translation starts.
                if (showImage != null)
                {
                    showImage.Close();
                    showImage = null;
                }
                else
                {
                    // IsHaveMoney(3) is awaited; false opens the recharge dialog and skips the
                    // capture.
                    if (!await OftenUtils.IsHaveMoney(3))
                    {
                        goRechare();
                        return;
                    }

                    UpdateFile();
                }
            });
            //截图
            altJId = HotKeyUtils.Register(IntPtr, ModifierKeys.Alt, Key.J, () =>
            {
                // Only one area picker exists at a time; setAreaNull clears the field so the next
                // Alt+J can open another.
                if (selectAreaWindow == null)
                {
                    selectAreaWindow = new SelectAreaWindow(this);
                    selectAreaWindow.ShowDialog();
                }
            });

        }
        catch (Exception ex)
        {
            OftenUtils.InsertLog("屏幕翻译崩溃", ex.ToString());
        }
    }

    private void zomm_click(object sender, RoutedEventArgs e)
    {
        this.WindowState = WindowState.Minimized;
    }

    private void close_click(object sender, RoutedEventArgs e)
    {
        if (showImage != null)
        {
            showImage.Close();
            showImage = null;
        }
        this.Close();
    }

    private void souce_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        CheckBoxItem? checkBoxItem = (CheckBoxItem)souce_lan.SelectedItem;
        if (checkBoxItem != null)
        {
            this.fromName = checkBoxItem.Name;
            this.fromKey = checkBoxItem.Value;
        }
    }

    private void target_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        CheckBoxItem? checkBoxItem = (CheckBoxItem)target_lan.SelectedItem;
        if (checkBoxItem != null)
        {
            this.toName = checkBoxItem.Name;
            this.toKey = checkBoxItem.Value;
        }
    }

    //帮助
    private void tutorial_Click(object sender, RoutedEventArgs e)
    {
        new TutorialWindow(1).ShowDialog();
    }

    private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // DragMove throws if the left button is no longer pressed; the empty catch ignores
            // that.
            base.DragMove();
        }
        catch
        {

        }
    }

    public void showWindow()
    {
        // Only a minimized window is restored and activated; in any other state the call does
        // nothing.
        if (this.WindowState == WindowState.Minimized)
        {
            base.WindowState = WindowState.Normal;
            base.Activate();
        }
    }

    public void setAreaNull()
    {
        selectAreaWindow = null;
    }

    //截图场景
    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        new ScreenSetAreaWindow(this).ShowDialog();
    }

    //截屏翻译
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Closes any visible overlay before opening the area picker, as the hotkey does.
        if (showImage != null)
        {
            showImage.Close();
            showImage = null;
        }

        if (selectAreaWindow == null)
        {
            selectAreaWindow = new SelectAreaWindow(this);
            selectAreaWindow.ShowDialog();
        }
    }

    private void ToggleButton_Click_1(object sender, RoutedEventArgs e)
    {
        new TutorialWindow(1).ShowDialog();
    }

    private void ToggleButton_Click_2(object sender, RoutedEventArgs e)
    {
        new ScreenMemberWindow().ShowDialog();
    }

    public void SaveKjj()
    {
        // Closing unregisters the hotkeys, and a changed shortcut is registered only when a new
        // window runs OnSourceInitialized, hence the restart prompt.
        this.Close();
        OftenUtils.ShowToast("截图快捷键修改成功，请重新启动功能");
    }

    /// <summary>
    /// Opens the hovered ToggleButton's ToolTip directly; MouseLeave closes it.
    /// </summary>
    private void MouseEnter(object sender, MouseEventArgs e)
    {
        (((sender as ToggleButton).ToolTip as ToolTip)).IsOpen = true;
    }

    private void MouseLeave(object sender, MouseEventArgs e)
    {
        (((sender as ToggleButton).ToolTip as ToolTip)).IsOpen = false;
    }
}
