/*
 * Lets the user pick a horizontal or vertical list arrangement and one of two backgrounds for a
 * live session, and shows the current choice as highlighted tiles. On construction it reads the
 * saved setting for the left live type off the UI thread and paints the tiles without saving
 * anything. Tile clicks call the same painting methods with saving switched on. Saving first
 * updates the owning LiveInterviewWindow, then stores the choice for the left live type and then
 * for the right one.
 */
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.window;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfAppTest.Common;

namespace FentaLia.Control.LiveSetting
{
    public partial class ArrangeControl : UserControl
    {

        /// <summary>
        /// A selected tile gets BrTrue as background, no border, TbTrue text and the IgTrue check
        /// icon. An unselected tile gets BrFalse, a one-pixel Bd border, TbFalse text and no icon.
        /// </summary>
        private readonly Brush BrTrue = OftenUtils.GetColorBrush("#1A0FE3BD"); //True时边框色值
        private readonly Brush BrFalse = OftenUtils.GetColorBrush("#FFFAFAFA");
        private readonly Brush Bd = OftenUtils.GetColorBrush("#4D000000");
        private readonly Brush TbTrue = OftenUtils.GetColorBrush("#FF0FE3BD"); //True 时字色值
        private readonly Brush TbFalse = OftenUtils.GetColorBrush("#E6000000");
        /// <summary>
        /// Loaded once for each control from the image folder under the application's base
        /// directory, and shared by whichever orientation tile is selected.
        /// </summary>
        private readonly System.Windows.Media.Imaging.BitmapImage IgTrue = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_select.png");
        private readonly System.Windows.Thickness TkTrue = new System.Windows.Thickness(0);
        private readonly System.Windows.Thickness TkFalse = new System.Windows.Thickness(1);

        /// <summary>
        /// The owning window, which is told about each change right away so the live view updates
        /// before the settings are stored.
        /// </summary>
        private readonly LiveInterviewWindow liveInterviewWindow;
        public ArrangeControl(LiveInterviewWindow liveInterviewWindow)
        {
            InitializeComponent();
            this.liveInterviewWindow = liveInterviewWindow;
            InitView();
        }


        /// <summary>
        /// Runs from the constructor as async void, so the tiles keep their XAML state until the
        /// stored data arrives.
        /// </summary>
        private async void InitView()
        {
            LiveSetBean liveSetBean = null;
            await Task.Run(() =>
            {
                // The database read runs on the thread pool, and the rest of the method resumes on
                // the UI thread where the controls can be touched.
                liveSetBean = LiveSetManager.Instance.GetData(WpfAppTest.Config.LeftLiveType);
            });
            // No stored row means nothing to restore, so the tiles stay as declared.
            if (liveSetBean == null)
            {
                return;
            }
            bool isHorizontal;
            int type;
            // Only Arrange 1 means horizontal; any other stored value, such as 0 or 2, selects
            // vertical.
            if (liveSetBean.Arrange == 1)
            {
                isHorizontal = true;
            }
            else
            {
                isHorizontal = false;
            }
            type = liveSetBean.DefaultBackroud;
            // isSet is false so that restoring the saved state does not write the same values back
            // or notify the window.
            IsHorizontal(isHorizontal, false);
            SetBg(type, false);
        }


        ///
        /// isHorizontal 是否横屏
        /// isSet        是否设置数据库 true保存 false不保存
        ///
        private async void IsHorizontal(bool isHorizontal, bool isSet)
        {
            if (isHorizontal)//横屏
            {
                BrHorizontal.Background = BrTrue;
                // A null brush together with zero thickness removes the border from the selected
                // tile, while the other tile gets a visible one-pixel border.
                BrHorizontal.BorderBrush = null;
                BrHorizontal.BorderThickness = TkTrue;
                TbHorizontal.Foreground = TbTrue;
                IgHorizontal.Source = IgTrue;

                BrVertical.Background = BrFalse;
                BrVertical.BorderBrush = Bd;
                BrVertical.BorderThickness = TkFalse;
                TbVertical.Foreground = TbFalse;
                IgVertical.Source = null;

                // Only user clicks pass true here. The window is updated first, then both live
                // types are stored one after another, left before right.
                if (isSet)
                {
                    liveInterviewWindow.SetListArrange(WpfAppTest.Config.True);
                    await LiveSetManager.Instance.SetArrange(WpfAppTest.Config.LeftLiveType, WpfAppTest.Config.True);
                    await LiveSetManager.Instance.SetArrange(WpfAppTest.Config.RightLiveType, WpfAppTest.Config.True);
                }
            }
            else
            {
                BrHorizontal.Background = BrFalse;
                BrHorizontal.BorderBrush = Bd;
                BrHorizontal.BorderThickness = TkFalse;
                TbHorizontal.Foreground = TbFalse;
                IgHorizontal.Source = null;

                BrVertical.Background = BrTrue;
                BrVertical.BorderBrush = null;
                BrVertical.BorderThickness = TkTrue;
                TbVertical.Foreground = TbTrue;
                IgVertical.Source = IgTrue;
                if (isSet)
                {
                    liveInterviewWindow.SetListArrange(WpfAppTest.Config.False);
                    await LiveSetManager.Instance.SetArrange(WpfAppTest.Config.LeftLiveType, WpfAppTest.Config.False);
                    await LiveSetManager.Instance.SetArrange(WpfAppTest.Config.RightLiveType, WpfAppTest.Config.False);
                }
            }
        }

        ///
        /// type 1 正常背景
        ///      2 黑色背景
        ///
        private async void SetBg(int type, bool isSet)
        {
            // Each background has a False tile shown when it is unselected and a True tile shown
            // when it is selected. A type other than 1 or 2 matches no case and leaves the tiles
            // unchanged, but it is still forwarded and stored when isSet is true.
            switch (type)
            {
                case 1:
                    BrBg1False.Visibility = Visibility.Hidden;
                    BrBg1True.Visibility = Visibility.Visible;
                    BrBg2False.Visibility = Visibility.Visible;
                    BrBg2True.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    BrBg1False.Visibility = Visibility.Visible;
                    BrBg1True.Visibility = Visibility.Hidden;
                    BrBg2False.Visibility = Visibility.Hidden;
                    BrBg2True.Visibility = Visibility.Visible;
                    break;
            }
            // As with the orientation, the window changes at once, then the left setting is stored
            // and then the right one.
            if (isSet)
            {
                liveInterviewWindow.SetBackground(type);
                await LiveSetManager.Instance.SetBg(WpfAppTest.Config.LeftLiveType, type);
                await LiveSetManager.Instance.SetBg(WpfAppTest.Config.RightLiveType, type);
            }
        }

        /// <summary>
        /// Selects horizontal and saves it, even when horizontal is already the current choice.
        /// </summary>
        private void BrHorizontal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsHorizontal(true, true);
        }

        private void BrVertical_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsHorizontal(false, true);
        }

        /// <summary>
        /// Wired to the tile that is visible while background 1 is not selected, so clicking it
        /// switches to background 1 and saves that.
        /// </summary>
        private void BrBg1False_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetBg(1, true);
        }

        private void BrBg2False_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetBg(2, true);
        }
    }
}
