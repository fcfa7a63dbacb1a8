/*
 * Lets the user drag out a rectangle on a canvas to mark a screen region, stores that region
 * through ScreenAreaManager, and reports back to the owning ScreenCutWindow. On creation the last
 * saved region is loaded off the UI thread and restored as the selection rectangle, its four
 * corner markers and the button panel gd placed below it. Mouse down, move and up on the border
 * start, resize and record a new selection. The Cut* fields hold the most recent region and are
 * shared by loading, mouse-up and saving. Both confirm buttons save and close the window, one also
 * checking a balance before calling UpdateFile; closing by any route calls setAreaNull on the
 * owner.
 */
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfAppTest.Common;

namespace WpfAppTest.window
{
    /// <summary>
    /// SelectAreaWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectAreaWindow : Window
    {
        private System.Windows.Point startPoint;
        /// <summary>
        /// Reshaped with the normalized rectangle during a drag; stays null until the first left
        /// press.
        /// </summary>
        private RectangleGeometry rectangleGeometry;
        /// <summary>
        /// The Cut* fields hold the last region: they are loaded from storage, then overwritten on
        /// mouse-up and by saveConfig.
        /// </summary>
        private double CutWidth;
        private double CutHeight;
        private double CutLeft;
        private double CutTop;
        private ScreenCutWindow screenCutWindow;
        public SelectAreaWindow(ScreenCutWindow screenCutWindow)
        {
            InitializeComponent();
            this.screenCutWindow = screenCutWindow;
            InitView();
            this.Closing += WindowClosing;
        }

        /// <summary>
        /// Runs on every close, including the ones triggered by the save buttons, so the owner's
        /// area is reset each time.
        /// </summary>
        private void WindowClosing(object? sender, CancelEventArgs e)
        {
            screenCutWindow?.setAreaNull();
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The stored area is read inside Task.Run, and the UI updates run after the await back on
        /// the UI thread; if nothing is stored, the rectangle keeps its XAML state.
        /// </summary>
        private async void InitView()
        {
            ScreenAreaBean screenAreaBean = null;
            await Task.Run(() =>
            {
                screenAreaBean = ScreenAreaManager.Instance.GetData();
            });
            if (screenAreaBean != null)
            {
                CutWidth = screenAreaBean.Width;
                CutHeight = screenAreaBean.Height;
                CutLeft = screenAreaBean.Left;
                CutTop = screenAreaBean.Top;
                selectionRectangle.Width = CutWidth;
                selectionRectangle.Height = CutHeight;
                selectionRectangle.Margin = new Thickness(CutLeft, CutTop, 0, 0);
                selectionRectangle.Visibility = Visibility.Visible;
                var gdWidth = 230;
                double gdleft;
                // The 230-wide panel is right-aligned under wide selections: width 300 at left 100
                // gives gdleft 170, so the panel ends at 400; a width of 230 or less puts it flush
                // with the left edge.
                gdleft = gdWidth < CutWidth ? CutWidth - gdWidth+ CutLeft : CutLeft;
                gd.Margin = new Thickness(gdleft, CutTop + CutHeight+15, 0, 0);
                InitializeCornerPoints();
                AddCornerPoints();
            }
        }

        private void border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Positions are taken relative to the canvas, so Margin values are in canvas
                // coordinates.
                startPoint = e.GetPosition(this.canvas);
                rectangleGeometry = new RectangleGeometry(new Rect(startPoint, startPoint));
                selectionRectangle.Visibility = Visibility.Visible;
                selectionRectangle.Width = 0;
                selectionRectangle.Height = 0;
                selectionRectangle.Margin = new Thickness(startPoint.X, startPoint.Y, 0, 0);
                // Until the drag gives the selection a size, the panel sits 15 below the press
                // point.
                gd.Margin = new Thickness(startPoint.X, startPoint.Y + 15, 0, 0);
                // This adds four ellipses at the press point without removing earlier ones; only
                // UpdateCornerPoints clears them.
                InitializeCornerPoints();
                AddCornerPoints();
            }
        }

        private void border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point currentPoint = e.GetPosition(this.canvas);
                // Abs and Min normalize any drag direction: a start of (200,150) and a current
                // point of (120,300) give x 120, y 150, width 80, height 150.
                double width = Math.Abs(currentPoint.X - startPoint.X);
                double height = Math.Abs(currentPoint.Y - startPoint.Y);
                double x = Math.Min(startPoint.X, currentPoint.X);
                double y = Math.Min(startPoint.Y, currentPoint.Y);

                selectionRectangle.Width = width;
                selectionRectangle.Height = height;
                selectionRectangle.Margin = new Thickness(x, y, 0, 0);

                if (rectangleGeometry != null)
                {
                    rectangleGeometry.Rect = new Rect(x, y, width, height);
                }
                var gdWidth = 230;
                double gdleft;
                gdleft = gdWidth < width ? width - gdWidth + x:  x;
                gd.Margin = new Thickness(gdleft, y + height+15, 0, 0);
                // The corner markers are rebuilt on each move while the button is held.
                UpdateCornerPoints();
            }
        }

        private void border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A plain click with no drag leaves the Cut* fields as they were.
                if (selectionRectangle.Width > 0 && selectionRectangle.Height > 0)
                {
                    // TranslatePoint gives the top-left in window coordinates, which can differ
                    // from the canvas-relative Margin.
                    System.Windows.Point topLeft = selectionRectangle.TranslatePoint(new System.Windows.Point(0, 0), this);
                    var X = topLeft.X;
                    var Y = topLeft.Y;
                    var width = selectionRectangle.Width;
                    var height = selectionRectangle.Height;
                    CutWidth = width;
                    CutHeight = height;
                    CutLeft = X;
                    CutTop = Y;
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A selection counts as valid only when both of its sides are positive.
            if (selectionRectangle.Width > 0 && selectionRectangle.Height > 0)
            {
                saveConfig();
                OftenUtils.ShowToast("保存成功");
                this.Close();
            }
            else
            {
                OftenUtils.ShowToast("请勾选正确区域");
            }
        }

        /// <summary>
        /// The selection is saved and the window closed first; the owner's UpdateFile runs only if
        /// IsHaveMoney(3) succeeds, otherwise a toast appears and nothing else happens.
        /// </summary>
        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (selectionRectangle.Width > 0 && selectionRectangle.Height > 0)
            {
                saveConfig();
                this.Close();
                if (!await OftenUtils.IsHaveMoney(3))
                {
                    OftenUtils.ShowToast("余额不足，请充值");
                    return;
                }
                screenCutWindow?.UpdateFile();
            }
            else
            {
                OftenUtils.ShowToast("请勾选正确区域");
            }
        }

        // 定义四个角落的点
        private System.Windows.Point topLeft, topRight, bottomLeft, bottomRight;
        /// <summary>
        /// This is the marker diameter in device-independent units; half of it is subtracted so
        /// each marker is centered on its corner.
        /// </summary>
        private const double cornerSize = 8;

        /// <summary>
        /// The corners come from the rectangle's Margin and size, so they follow whatever the last
        /// mouse or load step set.
        /// </summary>
        private void InitializeCornerPoints()
        {
            double left = selectionRectangle.Margin.Left;
            double top = selectionRectangle.Margin.Top;
            double width = selectionRectangle.Width;
            double height = selectionRectangle.Height;

            topLeft = new System.Windows.Point(left, top);
            topRight = new System.Windows.Point(left + width, top);
            bottomLeft = new System.Windows.Point(left, top + height);
            bottomRight = new System.Windows.Point(left + width, top + height);
        }
        private void AddCornerPoints()
        {
            AddCornerPoint(topLeft);
            AddCornerPoint(topRight);
            AddCornerPoint(bottomLeft);
            AddCornerPoint(bottomRight);
        }

        private void AddCornerPoint(System.Windows.Point point)
        {
            Ellipse cornerPoint = new Ellipse
            {
                Fill = System.Windows.Media.Brushes.White,
                Width = cornerSize,
                Height = cornerSize,
                Stroke = System.Windows.Media.Brushes.Black,
                StrokeThickness = 1.5
            };

            // A corner at (100,50) puts the ellipse's left edge at 96 and its top at 46.
            Canvas.SetLeft(cornerPoint, point.X - cornerSize / 2);
            Canvas.SetTop(cornerPoint, point.Y - cornerSize / 2);
            canvas.Children.Add(cornerPoint);
        }

        private void UpdateCornerPoints()
        {
            // Matches are collected first because removing from Children while enumerating it
            // would throw.
            List<UIElement> elementsToRemove = new List<UIElement>();
            foreach (var child in canvas.Children)
            {
                // Every Ellipse on the canvas is removed, not only the ones added as corners.
                if (child is Ellipse ellipse)
                {
                    elementsToRemove.Add(ellipse);
                }
            }
            foreach (var element in elementsToRemove)
            {
                canvas.Children.Remove(element);
            }
            InitializeCornerPoints();
            AddCornerPoints();
        }


        /// <summary>
        /// Records the window-relative top-left and the rectangle size into the Cut* fields, then
        /// persists them through ScreenAreaManager.UpdateData.
        /// </summary>
        private async void saveConfig()
        {
            System.Windows.Point topLeft = selectionRectangle.TranslatePoint(new System.Windows.Point(0, 0), this);
            var X = topLeft.X;
            var Y = topLeft.Y;
            var width = selectionRectangle.Width;
            var height = selectionRectangle.Height;
            CutWidth = width;
            CutHeight = height;
            CutLeft = X;
            CutTop = Y;
            await ScreenAreaManager.Instance.UpdateData(CutWidth, CutHeight, CutLeft, CutTop);
        }

    }
}
