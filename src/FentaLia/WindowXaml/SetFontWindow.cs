/*
 * Hosts an InterviewFontControl in a centred window that sizes itself to the control. All the
 * settings UI comes from that control.
 */
using System.Windows;
using FentaLia.Control.Interview;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 字幕设置窗口（字号、显示、背景、原文/译文颜色）
    /// </summary>
    public class SetFontWindow : Window
    {
        public SetFontWindow()
        {
            Title = "字幕设置";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new InterviewFontControl();
        }
    }
}
