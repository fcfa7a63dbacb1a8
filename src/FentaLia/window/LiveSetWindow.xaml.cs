/*
 * A settings dialog opened for a live interview window, with three tabs: compact layout,
 * right-side text and left-side text. Each tab's left-click handler calls InitView with 1, 2 or 3.
 * InitView swaps the content host to a new control built around the passed window, then restyles
 * all three tabs so only the chosen one gets the true image, background and text brush. The images
 * and brushes are loaded once per dialog as fields and shared by every tab switch. The dialog
 * always opens on tab 1.
 */
using FentaLia.Control.LiveSetting;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using Brushes = System.Windows.Media.Brushes;

namespace FentaLia.window;

/// <summary>
/// LiveSetWindow.xaml 的交互逻辑
/// </summary>
public partial class LiveSetWindow : Window
{
    /// <summary>
    /// 传入的直播协同页面
    /// </summary>
    private readonly LiveInterviewWindow liveInterviewWindow;

    /// <summary>
    /// 真
    /// </summary>
    private readonly BitmapImage IgTrue = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_font_true.png");
    /// <summary>
    /// 假
    /// </summary>
    private readonly BitmapImage IgFalse = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/set_font_false.png");
    /// <summary>
    /// 背景-真
    /// </summary>
    private readonly System.Windows.Media.Brush BrTrue = OftenUtils.GetColorBrush("#0FE3BD");
    /// <summary>
    /// 背景-假
    /// </summary>
    private readonly System.Windows.Media.Brush BrFalse = OftenUtils.GetColorBrush("#FFFFFF");
    /// <summary>
    /// 文字-真
    /// </summary>
    private readonly System.Windows.Media.Brush TbTrue = OftenUtils.GetColorBrush("#FFFFFF");
    /// <summary>
    /// 文字-假
    /// </summary>
    private readonly System.Windows.Media.Brush TbFalse = OftenUtils.GetColorBrush("#B3000000");

    public LiveSetWindow(LiveInterviewWindow liveInterviewWindow)
    {
        InitializeComponent();
        // The window must be stored before InitView runs, because InitView hands it to the new
        // child control and would otherwise pass null.
        this.liveInterviewWindow = liveInterviewWindow;
        //页面信息
        InitView(1);
    }

    /// <summary>
    /// 整页紧凑1 文字字体2 文字参数3
    /// </summary>
    /// <param name="type"></param>
    private void InitView(int type)
    {
        // Any value other than 1, 2 or 3 matches no case, so the content and tab styling stay as
        // they were.
        switch (type)
        {
            case 1:
                // A fresh control is built on every switch, and this window keeps no reference to
                // the one it replaces.
                Content.Content = new ArrangeControl(liveInterviewWindow);
                IgArrange.Source = IgTrue;
                IgRightFont.Source = IgFalse;
                IgLeftFont.Source = IgFalse;
                BrArrange.Background = BrTrue;
                BrRightFont.Background = BrFalse;
                BrLeftFont.Background = BrFalse;
                TbArrange.Foreground = TbTrue;
                TbRightFont.Foreground = TbFalse;
                TbLeftFont.Foreground = TbFalse;
                break;
            case 2:
                // The right-text and left-text tabs share one control type and differ only in this
                // flag: false here, true in case 3.
                Content.Content = new LiveFontControl(false, liveInterviewWindow);
                IgArrange.Source = IgFalse;
                IgRightFont.Source = IgTrue;
                IgLeftFont.Source = IgFalse;
                BrArrange.Background = BrFalse;
                BrRightFont.Background = BrTrue;
                BrLeftFont.Background = BrFalse;
                TbArrange.Foreground = TbFalse;
                TbRightFont.Foreground = TbTrue;
                TbLeftFont.Foreground = TbFalse;
                break;
            case 3:
                // Same styling pattern as case 1, with the true image and brushes moved to the
                // left-text tab.
                Content.Content = new LiveFontControl(true, liveInterviewWindow);
                IgArrange.Source = IgFalse;
                IgRightFont.Source = IgFalse;
                IgLeftFont.Source = IgTrue;
                BrArrange.Background = BrFalse;
                BrRightFont.Background = BrFalse;
                BrLeftFont.Background = BrTrue;
                TbArrange.Foreground = TbFalse;
                TbRightFont.Foreground = TbFalse;
                TbLeftFont.Foreground = TbTrue;
                break;
        }
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        // This only closes the dialog; the interview window passed in is left untouched.
        this.Close();
    }

    /// <summary>
    /// 紧凑页面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BrArrange_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Clicking the compact tab maps to InitView case 1.
        InitView(1);
    }

    /// <summary>
    /// 文字右边
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BrRightFont_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The right-text tab maps to case 2.
        InitView(2);
    }

    /// <summary>
    /// 文字左边
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BrLeftFont_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The left-text tab maps to case 3.
        InitView(3);
    }
}
