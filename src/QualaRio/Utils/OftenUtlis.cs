/*
 * Extends OftenUtils with helpers under other names, mostly one-line forwards to its methods. It
 * adds a few UI helpers: a tips dialog, a balance check, scroll and background helpers, an image
 * loader that does not hold the file open, and the message format for subtitle sharing.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using WpfAppTest.dialog;

namespace QualaRio.Utils
{
    /// <summary>
    /// 另一代界面所用的常用方法：共有的方法即 OftenUtils 的，这里只补它没有的
    /// </summary>
    class OftenUtlis : OftenUtils
    {
        public static Brush ColorToBrush(string color) => GetColorBrush(color);

        public static Brush FontBrush(int type) => GetColorBrush(type);

        public static ImageSource GetImageSource(string path) => GetImgBitmap(path);

        /// <summary>
        /// level is ignored; the call goes to the two-argument InsertLog.
        /// </summary>
        public static void InsertLog(string title, string desc, int level) => InsertLog(title, desc);

        public static void CopyText(string text) => ClipboardUtils.TrySetClipboardText(text);

        /// <summary>
        /// 提示：type 为 1 时是余额不足，按钮去充值
        /// </summary>
        public static void ShowTips(string msg, int type = 0, string btnText = "")
        {
            // Type 1 opens a modal dialog and returns only after it closes. Every other type shows
            // a toast instead, and btnText is not used.
            if (type == 1)
            {
                new TipsCommonWindow(2, "提示", msg, btnText, "", false).ShowDialog();
            }
            else
            {
                ShowToast(msg);
            }
        }

        /// <summary>
        /// 功能是否可用（余额）：把功能类型对到 IsHaveMoney 的类型
        /// </summary>
        public static bool IsCanUse(int functionType)
        {
            // Runs IsHaveMoney on the thread pool and blocks the caller until it returns. For
            // example, functionType 13 checks money type 3.
            return Task.Run(() => IsHaveMoney(GetMoneyType(functionType))).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 功能类型 => IsHaveMoney 类型（1 高精，2 超精，3 屏幕，4 高精或超精，5 文档，6 通用）
        /// </summary>
        public static int GetMoneyType(int functionType)
        {
            // Types 1 and 2 swap: function 2 maps to 1 and function 1 maps to 2. Any unlisted
            // type, such as 4, maps to 6.
            switch (functionType)
            {
                case 2: return 1;
                case 1: return 2;
                case 13: return 3;
                case 6: return 5;
                case 16:
                case 18:
                case 20:
                case 22: return 4;
                default: return 6;
            }
        }

        public static bool IsScrolledToBottom(ScrollViewer scrollViewer)
        {
            // The 1-pixel tolerance lets fractional offsets at the end count as the bottom. A view
            // that cannot scroll (ScrollableHeight 0) always counts as being at the bottom.
            return scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1;
        }

        /// <summary>
        /// 顶部背景随设置的背景类型（1 黑，2 白，3 灰）
        /// </summary>
        public static void SetBoderBg(Border border)
        {
            int bgType = SOLVODEX_MEET.Utils.AppStorage.Instance.Get("BgType", 1);
            // Any value other than 2 or 3, including an unset key, gives black.
            border.Background = ColorToBrush(bgType == 2 ? "#FFFFFFFF" : bgType == 3 ? "#FF808080" : "#FF000000");
        }

        public static void OpenWeb(string url)
        {
            // UseShellExecute hands the url to the shell, which opens it in the default handler
            // instead of treating it as an executable path.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// 加载图片且不占用文件
        /// </summary>
        public static BitmapImage LoadBitmapNoLock(string path)
        {
            var bitmap = new BitmapImage();
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be closed right
                // after and the file is not held open.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            // Freezing makes the bitmap read-only, so it can be used from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// 分享字幕的消息（type 1 最终结果，2 中间结果）
        /// </summary>
        public static string GetWssJson(string originalText, string translateText, long time, int type)
        {
            // The anonymous object keeps the parameter names, so the JSON keys are originalText,
            // translateText, time and type.
            return JsonConvert.SerializeObject(new { originalText, translateText, time, type });
        }
    }
}
