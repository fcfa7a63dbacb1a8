/*
 * Reads and writes Unicode text on the Windows clipboard through direct user32 and kernel32 calls.
 * Both public methods first call the private OpenClipboard helper. That helper retries opening up
 * to ten times and throws COMException when every attempt fails. Each public method catches that
 * exception, shows a tip and returns false, and calls CloseClipboard in its finally block. Reading
 * locks the clipboard's memory handle only for as long as it takes to copy the string out.
 */
using System.Runtime.InteropServices;
using Clipboard = System.Windows.Clipboard;

namespace QualaRio.Utils
{
    class ClipboardUtils
    {
        #region Win32 imports

        /// <summary>
        /// SetLastError = true lets the Win32 error code of a failed call be read afterwards with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool CloseClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool EmptyClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool IsClipboardFormatAvailable(uint format);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetClipboardData(uint uFormat, IntPtr data);

        /// <summary>
        /// GlobalLock turns a global memory handle into a readable pointer and must be paired with
        /// GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GlobalUnlock(IntPtr hMem);

        #endregion

        #region Constants

        static class ClipboardFormats
        {
            /// <summary>
            /// This is the standard Win32 format id for UTF-16 text, which is why reading uses
            /// PtrToStringUni and writing uses StringToHGlobalUni.
            /// </summary>
            public const uint CF_UNICODETEXT = 13;
        }
        #endregion

        /// <summary>
        /// 尝试获取剪切板文本内容
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool TryGetClipboardText(out string text)
        {
            // Every false return leaves text as an empty string, not null.
            text = string.Empty;

            try
            {
                // Blocks for up to about five seconds while another process holds the clipboard,
                // then throws COMException, which is handled below.
                OpenClipboard();
                // The method returns false without reading when no Unicode text is on the
                // clipboard, for example when it holds only an image.
                if (IsClipboardFormatAvailable(ClipboardFormats.CF_UNICODETEXT))
                {
                    IntPtr handle = GetClipboardData(ClipboardFormats.CF_UNICODETEXT);
                    // The code only locks the handle to get a pointer, and the inner finally
                    // unlocks it even if the copy throws.
                    IntPtr ptr = GlobalLock(handle);
                    try
                    {
                        // Copies characters up to the first null terminator into a managed string,
                        // so the text stays usable after the handle is unlocked and the clipboard
                        // is closed.
                        text = Marshal.PtrToStringUni(ptr);
                    }
                    finally
                    {
                        GlobalUnlock(handle);
                    }
                    return true;
                }
            }
            catch (COMException)
            {
                OftenUtlis.ShowTips("复制剪贴板失败，请稍后再试", 0, "");
            }
            finally
            {
                CloseClipboard();
            }
            return false;
        }

        /// <summary>
        /// 设置剪切板文本内容
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool TrySetClipboardText(string text)
        {
            try
            {
                OpenClipboard();
                // Empties all existing formats first, so a null or empty text leaves the clipboard
                // empty and still returns true.
                EmptyClipboard();

                if (!string.IsNullOrEmpty(text))
                {
                    // Allocates a null-terminated UTF-16 copy in unmanaged global memory and hands
                    // its handle to SetClipboardData as text.
                    IntPtr ptr = Marshal.StringToHGlobalUni(text);
                    SetClipboardData(ClipboardFormats.CF_UNICODETEXT, ptr);
                }

                return true;
            }
            catch (COMException)
            {
                OftenUtlis.ShowTips("复制剪贴板失败，请稍后再试", 0, "");
            }
            finally
            {
                CloseClipboard();
            }
            return false;
        }

        /// <summary>
        /// 尝试打开剪切板
        /// </summary>
        /// <returns></returns>
        static void OpenClipboard()
        {
            // Ten attempts, with a 500 ms sleep after each failure: if all fail, the thread sleeps
            // 10 × 500 = 5000 ms before the exception is thrown.
            int openRetryMax = 10, openRetryInterval = 500;  //需要设定打开重试次数和间隔
            var openIsSuccess = false;

            for (var i = 0; i < openRetryMax; i++)
            {
                // The assignment inside the condition records each attempt, so the check after the
                // loop sees the last result; a success breaks out at once.
                if (!(openIsSuccess = OpenClipboard(IntPtr.Zero)))
                {
                    Thread.Sleep(openRetryInterval);
                    continue;
                }
                break;
            }

            // Running out of retries becomes a COMException, the one exception type that both
            // public callers catch.
            if (!openIsSuccess)
                throw new COMException(string.Format("Failed to open clipboard."));
        }
    }
}
