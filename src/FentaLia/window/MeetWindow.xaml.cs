using System.Windows;

namespace FentaLia.window;

/// <summary>
/// MeetWindow.xaml 的交互逻辑
/// </summary>
public partial class MeetWindow : Window
{
    public MeetWindow()
    {
        // Only loads the XAML; this window has no code-behind logic.
        InitializeComponent();

    }
}
