/*
 * Shows one of two member controls in a window, with two clickable tab borders that switch between
 * them. Each switch recolors both tabs so the selected one is highlighted, and the window opens on
 * the second tab. A bordered area drags the window, and a button closes it.
 */
using FentaLia.Control.Member;
using System.Windows;
using QualaRio.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// MoreMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MoreMemberWindow : Window
    {
        public MoreMemberWindow()
        {
            InitializeComponent();
            // Starts on the diamond tab, so its control and colors show on open.
            InitView(2);
        }
        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="type">1屏幕会员 2钻石会员</param>
        private void InitView(int type)
        {
            // Any value other than 1 or 2 leaves the content and tab colors unchanged.
            switch (type)
            {
                case 1:
                    {
                        // A new control is built on every click, even when this tab is already
                        // showing, and it replaces the hosted one.
                        Content.Content = new MemberScreenControl();
                        BrScreen.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                        TbScreen.Foreground = OftenUtlis.ColorToBrush("#63B893");
                        BrDiamond.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                        TbDiamond.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    }
                    break;
                case 2:
                    {
                        Content.Content = new MemberDiamondControl();
                        BrScreen.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                        TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                        BrDiamond.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                        TbDiamond.Foreground = OftenUtlis.ColorToBrush("#63B893");
                    }
                    break;
            }

        }




        private void BrScreen_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(1);
        }

        private void BrDiamond_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(2);
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is not pressed, and the empty catch swallows
                // that.
                DragMove();
                // Runs after the drag ends and sets the window to Normal even if it was maximized.
                this.WindowState = WindowState.Normal;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Closes right away, without checking the hosted member control.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
