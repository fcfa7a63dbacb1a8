/*
 * Registers system-wide hotkeys against a window handle and runs a callback when one fires.
 * GetIntPtr must be called first so the window's message hook exists. Register then hands out an
 * id and stores the callback under it, and WndProc looks up the id carried by each WM_HOTKEY
 * message. The id counter and the callback table are shared by all windows.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace WpfAppTest.Common
{
    /// <summary>
    /// 全局快捷键注册（user32 RegisterHotKey）
    /// </summary>
    public static class HotKeyUtils
    {
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// The first Register call pre-increments this, so ids start at 0x3001 and rise by one per
        /// call, including calls that fail.
        /// </summary>
        private static int currentId = 0x3000;
        private static readonly Dictionary<int, Action> callbacks = new Dictionary<int, Action>();
        private static readonly HashSet<IntPtr> hookedHandles = new HashSet<IntPtr>();

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// 获取窗口句柄，并挂上快捷键消息处理
        /// </summary>
        public static IntPtr GetIntPtr(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).EnsureHandle();
            // Add returns false for a handle already seen, so each window gets the hook only once.
            if (hookedHandles.Add(handle))
            {
                HwndSource.FromHwnd(handle)?.AddHook(WndProc);
            }
            return handle;
        }

        /// <summary>
        /// 注册快捷键，返回快捷键id（失败返回-1）
        /// </summary>
        public static int Register(IntPtr handle, ModifierKeys modifierKeys, Key key, Action callback)
        {
            int id = ++currentId;
            uint vk = (uint)KeyInterop.VirtualKeyFromKey(key);
            // WPF ModifierKeys flags (Alt 1, Control 2, Shift 4, Windows 8) match the user32
            // modifier values, so the cast passes them through unchanged; for example, Control|Alt
            // becomes 3.
            if (!RegisterHotKey(handle, id, (uint)modifierKeys, vk))
            {
                // Registration fails when the combination is already taken, and in that case no
                // callback is stored.
                return -1;
            }
            callbacks[id] = callback;
            return id;
        }

        /// <summary>
        /// 注销快捷键
        /// </summary>
        public static void Unregister(IntPtr handle, int id)
        {
            // The result of the native call is not checked; the callback is removed either way.
            UnregisterHotKey(handle, id);
            callbacks.Remove(id);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam holds the id given at registration, and the lookup ignores which window
            // received the message.
            if (msg == WM_HOTKEY && callbacks.TryGetValue(wParam.ToInt32(), out Action? callback))
            {
                callback();
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
