/*
 * Lets the user draw, move and resize a rectangle on a canvas and store it as the screen area. On
 * load it restores the JSON region kept under "ScreenArea" in AppStorage, or falls back to a
 * 200×200 box at the origin. Mouse down picks a mode from a hit test: resize an edge or corner,
 * drag the whole box, or start a new box. Mouse move updates the box for that mode, or only the
 * cursor when no mode is active, and mouse up ends it. Enter saves the visible box and closes,
 * while Escape closes without saving.
 */
using System.Reflection.Metadata;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using FentaLia.Model;
using Newtonsoft.Json;
using QualaRio.Network;
using QualaRio.Utils;
using SOLVODEX_MEET.Utils;
using System.Windows.Controls;

namespace FentaLia.WindowXaml;

/// <summary>
///     CutWindow.xaml 的交互逻辑
/// </summary>
public partial class CutWindow : Window
{
    /// <summary>
    /// Tells which edge or corner a press or hover is near; UpdateSelection treats None as drawing
    /// a new box from _startPoint.
    /// </summary>
    private enum ResizeDirection
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// _startPoint anchors a new box, and _isSelecting and _isDragging mark the active gesture
    /// between mouse down and up. _dragOffset is the pointer's distance from the box's top-left, so
    /// the box keeps its grip point while dragged.
    /// </summary>
    private Point _startPoint;
    private bool _isSelecting;
    private bool _isDragging;
    private Point _dragOffset;
    /// <summary>
    /// Distance counted as a hit, up to 5 units inside or outside an edge.
    /// </summary>
    private const int ResizeMargin = 5; // 拖拽检测边缘宽度（单位：逻辑像素）
    private ResizeDirection _resizeDir = ResizeDirection.None;

    /// <summary>
    /// Caps on the logical width and height, applied in UpdateSelection.
    /// </summary>
    private const double MaxWidth = 4000;
    private const double MaxHeight = 4000;

    /// <summary>
    /// Lazily created shared window; the Closed handler clears it so the next Instance access
    /// builds a new window, because a closed WPF window cannot be shown again.
    /// </summary>
    private static CutWindow? _instance;
    public static CutWindow Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CutWindow();
                _instance.Closed += (s, e) => _instance = null;
            }
            return _instance;
        }
    }



    /// <summary>
    /// Scale between logical and canvas coordinates, where canvas = logical × DpiX (or DpiY); both
    /// start at 1.
    /// </summary>
    double DpiX = 1;
    double DpiY = 1;
    public CutWindow()
    {
        InitializeComponent();
       
        this.Loaded += Window_Loaded;
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // A missing or empty value skips deserialization and leads to the default box.
        var json = AppStorage.Instance.Get<string>("ScreenArea","");
        CutRegion? cutRegion = null;
        if (!string.IsNullOrEmpty(json))
        {
            cutRegion = JsonConvert.DeserializeObject<CutRegion>(json);
        }
       
        if (cutRegion != null)
        {
            Canvas.SetLeft(SelectionRect, cutRegion.Left);
            Canvas.SetTop(SelectionRect, cutRegion.Top);
            SelectionRect.Width = cutRegion.Width;
            SelectionRect.Height = cutRegion.Height;
            SelectionRect.Visibility = Visibility.Visible;
        }
        else
        {
            Canvas.SetLeft(SelectionRect, 0);
            Canvas.SetTop(SelectionRect, 0);
            SelectionRect.Width = 200;
            SelectionRect.Height = 200;
            SelectionRect.Visibility = Visibility.Visible;
            
        }

    }

    private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {

        if(e.RightButton == MouseButtonState.Pressed)
            return;

        var pos = e.GetPosition(MainCanvas);
        pos = new Point(pos.X / DpiX, pos.Y / DpiY); // 转换为逻辑坐标
        // The direction is kept for the whole gesture, and UpdateSelection reads it on every move.
        _resizeDir = GetResizeDirection(pos);

        bool hasSelection = SelectionRect.Visibility == Visibility.Visible;
        bool isInRect = hasSelection && IsPointInRect(pos);
        bool isResizing = _resizeDir != ResizeDirection.None;

        // A press inside the box near an edge resizes it, elsewhere inside it drags the box, and
        // anywhere else starts a new zero-size box at the press point. CaptureMouse keeps move and
        // up events coming to this window even when the pointer leaves it.
        if (isInRect && isResizing)
        {
            _isSelecting = true;
            _startPoint = pos;
            CaptureMouse();
        }
        else if (isInRect)
        {
            _isDragging = true;
            // Example: with the box's left at 100, a press at 130 gives an offset of 30, so moving
            // to 200 puts the left at 170.
            _dragOffset = new Point(
                pos.X - Canvas.GetLeft(SelectionRect) / DpiX,
                pos.Y - Canvas.GetTop(SelectionRect) / DpiY
            );
            CaptureMouse();
        }
        else
        {
            _isSelecting = true;
            _startPoint = pos;
            Canvas.SetLeft(SelectionRect, pos.X * DpiX);
            Canvas.SetTop(SelectionRect, pos.Y * DpiY);
            SelectionRect.Width = 0;
            SelectionRect.Height = 0;
            SelectionRect.Visibility = Visibility.Visible;
            CaptureMouse();
        }
    }

    private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
        Point currentPos = e.GetPosition(MainCanvas);
        currentPos = new Point(currentPos.X / DpiX, currentPos.Y / DpiY ); // 转换为逻辑坐标

        if (_isSelecting)
        {
            UpdateSelection(currentPos);
        }
        else if (_isDragging)
        {
            // Clamps the left to the range from 0 to canvas width minus box width, and the outer
            // Max makes 0 win when the box is wider than the canvas. Example: canvas 800, box 200,
            // pointer result 700 gives 600.
            double newX = currentPos.X - _dragOffset.X;
            double newY = currentPos.Y - _dragOffset.Y;

            // 限制在画布范围内
            newX = Math.Max(0, Math.Min(MainCanvas.ActualWidth / DpiX - SelectionRect.Width, newX));
            newY = Math.Max(0, Math.Min(MainCanvas.ActualHeight / DpiY - SelectionRect.Height, newY));

            Canvas.SetLeft(SelectionRect, newX * DpiX);
            Canvas.SetTop(SelectionRect, newY * DpiY);
        }
        else
        {
            // With no gesture active, hovering only refreshes the cursor to show which edge a
            // press would grab.
            _resizeDir = GetResizeDirection(currentPos);
            UpdateCursor(_resizeDir);
        }
    }

    private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (_isSelecting || _isDragging)
        {
            _isSelecting = false;
            _isDragging = false;
            ReleaseMouseCapture();
        }
        //太小了就隐藏
        if (SelectionRect.Width < 2 || SelectionRect.Height < 2)
        {
            // A click without moving leaves a 0×0 box, and a tiny drag is clamped up to 1. Both
            // fall below 2 and are hidden here, so Enter will not save them.
            SelectionRect.Visibility = Visibility.Collapsed;
        }
    }

    private void Window_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Window_MouseDown returns early while the right button is held, so this press only hides
        // the box and never starts a selection.
        SelectionRect.Visibility = Visibility.Collapsed;
    }

    // 添加键盘事件监听
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {


        if(e.Key == Key.Escape)
        {
            this.Close();
            return;
        }

        if (e.Key == Key.Enter)
        {
            // Saves left, top, width and height in canvas units under the key Window_Loaded reads,
            // then closes; with no visible box, Enter does nothing.
            if(SelectionRect.Visibility == Visibility.Visible)
            {
                var left = Canvas.GetLeft(SelectionRect);
                var  top = Canvas.GetTop(SelectionRect);
                
                var region = new CutRegion()
                {
                    Left = left,
                    Top = top,
                    Width = SelectionRect.Width,
                    Height = SelectionRect.Height,
                };
                var json = JsonConvert.SerializeObject(region,JsonUtil.Settings);
                AppStorage.Instance.Put("ScreenArea",json);

                this.Close();
                OftenUtlis.ShowTips("选区成功");
            }

        }
    }


    // 判断点击是否在选区范围内
    private bool IsPointInRect(Point p)
    {
        // The test is inclusive on all four edges and compared in logical units.
        double left = Canvas.GetLeft(SelectionRect) / DpiX;
        double top = Canvas.GetTop(SelectionRect) / DpiY;
        return p.X >= left && p.X <= left + SelectionRect.Width / DpiX &&
               p.Y >= top && p.Y <= top + SelectionRect.Height / DpiY;
    }

    /// <summary>
    /// Rebuilds the box from its current geometry and the pointer according to _resizeDir. It works
    /// in logical units and writes the result back in canvas units.
    /// </summary>
    private void UpdateSelection(Point pos)
    {
        double left = Canvas.GetLeft(SelectionRect) / DpiX;
        double top = Canvas.GetTop(SelectionRect) / DpiY;
        double width = SelectionRect.Width / DpiX;
        double height = SelectionRect.Height / DpiY;

        switch (_resizeDir)
        {
            case ResizeDirection.None: // 新建选区
                // Takes the smaller corner and the absolute size so that dragging up or left also
                // works. Example: start (100,100) and pointer (40,160) give left 40, top 100,
                // width 60, height 60.
                left = Math.Min(pos.X, _startPoint.X);
                top = Math.Min(pos.Y, _startPoint.Y);
                width = Math.Abs(pos.X - _startPoint.X);
                height = Math.Abs(pos.Y - _startPoint.Y);
                break;

            case ResizeDirection.Left:
                // Moving the left edge keeps the right edge fixed: left 100, width 200, pointer at
                // 90 gives width 210 and left 90, with the right edge still at 300. The top-edge
                // cases follow the same rule.
                width += (left - pos.X);
                left = pos.X;
                break;
            case ResizeDirection.Right:
                // Right and bottom edges keep the left or top fixed and set the size from the
                // pointer.
                width = pos.X - left;
                break;
            case ResizeDirection.Top:
                height += (top - pos.Y);
                top = pos.Y;
                break;
            case ResizeDirection.Bottom:
                height = pos.Y - top;
                break;
            case ResizeDirection.TopLeft:
                width += (left - pos.X);
                left = pos.X;
                height += (top - pos.Y);
                top = pos.Y;
                break;
            case ResizeDirection.TopRight:
                width = pos.X - left;
                height += (top - pos.Y);
                top = pos.Y;
                break;
            case ResizeDirection.BottomLeft:
                width += (left - pos.X);
                left = pos.X;
                height = pos.Y - top;
                break;
            case ResizeDirection.BottomRight:
                width = pos.X - left;
                height = pos.Y - top;
                break;
        }

        // 宽高限制
        width = Math.Min(MaxWidth, Math.Max(1, width));
        // Together with the width line above, this keeps sizes between 1 and 4000, so dragging
        // past the opposite edge gives a zero or negative size that becomes 1.
        height = Math.Min(MaxHeight, Math.Max(1, height));
        // 更新选区时考虑DPI缩放因子
        Canvas.SetLeft(SelectionRect, left * DpiX);
        Canvas.SetTop(SelectionRect, top * DpiY);
        SelectionRect.Width = width * DpiX;
        SelectionRect.Height = height * DpiY;

    }

    private ResizeDirection GetResizeDirection(Point pos)
    {
        // While the box is hidden, every press starts a new box.
        if (SelectionRect.Visibility != Visibility.Visible)
            return ResizeDirection.None;

        double left = Canvas.GetLeft(SelectionRect) / DpiX;
        double top = Canvas.GetTop(SelectionRect) / DpiY;
        double right = left + SelectionRect.Width / DpiX;
        double bottom = top + SelectionRect.Height / DpiY;

        // Each test uses an absolute distance. Corners are checked before single edges: with left
        // 100 and top 50, pointer (103,52) is within 5 of both and returns TopLeft rather than
        // Left.
        bool nearLeft = Math.Abs(pos.X - left) <= ResizeMargin;
        bool nearRight = Math.Abs(pos.X - right) <= ResizeMargin;
        bool nearTop = Math.Abs(pos.Y - top) <= ResizeMargin;
        bool nearBottom = Math.Abs(pos.Y - bottom) <= ResizeMargin;

        // 四角优先判断
        if (nearLeft && nearTop) return ResizeDirection.TopLeft;
        if (nearRight && nearTop) return ResizeDirection.TopRight;
        if (nearLeft && nearBottom) return ResizeDirection.BottomLeft;
        if (nearRight && nearBottom) return ResizeDirection.BottomRight;

        // 边缘判断
        if (nearLeft) return ResizeDirection.Left;
        if (nearRight) return ResizeDirection.Right;
        if (nearTop) return ResizeDirection.Top;
        if (nearBottom) return ResizeDirection.Bottom;

        return ResizeDirection.None;
    }

    private void UpdateCursor(ResizeDirection dir)
    {
        // Each diagonal cursor pairs the two corners that move along the same diagonal, and no
        // direction shows a crosshair.
        Cursor = dir switch
        {
            ResizeDirection.Left or ResizeDirection.Right => Cursors.SizeWE,
            ResizeDirection.Top or ResizeDirection.Bottom => Cursors.SizeNS,
            ResizeDirection.TopLeft or ResizeDirection.BottomRight => Cursors.SizeNWSE,
            ResizeDirection.TopRight or ResizeDirection.BottomLeft => Cursors.SizeNESW,
            _ => Cursors.Cross
        };
    }
}
