/*
 * Holds two singleton WebSocket clients. WebSocketManager connects, raises OnConnect with the
 * result, and then stays in a receive loop that joins fragments into UTF-8 text for OnReceive.
 * SubtitleSharingManager only sends text and reports the connect result through its two events. To
 * close, each first detaches its current socket field and then closes and disposes the old socket.
 * ShareNetManager forwards room calls to NetworkManager.PostAsync.
 */
using System.Net.WebSockets;
using System.Text;
using QualaRio.Utils;

namespace QualaRio.Network
{
    /// <summary>
    /// 高精同传的识别连接：发送音频，收到识别结果
    /// </summary>
    public class WebSocketManager
    {
        private static readonly Lazy<WebSocketManager> _instance = new(() => new WebSocketManager());
        public static WebSocketManager Instance => _instance.Value;

        public event Action<bool>? OnConnect;
        public event Action<string>? OnReceive;
        public event Action<string>? OnSendError;

        /// <summary>
        /// This is the current connection. ConnectAsync replaces it and CloseAsync sets it to null,
        /// and the receive loop compares against it to tell whether it still owns the connection.
        /// </summary>
        private ClientWebSocket? socket;

        /// <summary>
        /// This is async void, so callers cannot await it or catch from it; results arrive only
        /// through the events. A second call puts a new socket in the field, and the previous loop
        /// runs on until its own socket ends.
        /// </summary>
        public async void ConnectAsync(string url)
        {
            socket = new ClientWebSocket();
            try
            {
                await socket.ConnectAsync(new Uri(url), CancellationToken.None);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("高精连接失败", e.ToString());
                OnConnect?.Invoke(false);
                return;
            }
            OnConnect?.Invoke(true);
            // The await returns only when the loop ends, so this call lasts as long as the
            // connection.
            await ReceiveLoop(socket);
        }

        private async Task ReceiveLoop(ClientWebSocket ws)
        {
            // Frames are read in 8 KB chunks. A larger message arrives over several reads and is
            // accumulated until EndOfMessage.
            var buffer = new byte[8192];
            var message = new StringBuilder();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var result = await ws.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    // Binary frames are decoded as UTF-8 text as well.
                    message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        OnReceive?.Invoke(message.ToString());
                        message.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("高精接收失败", e.ToString());
            }
            // Disconnect is raised only if this loop's socket is still current. After CloseAsync
            // or a reconnect, the old loop ends without raising OnConnect(false).
            if (ReferenceEquals(socket, ws))
            {
                OnConnect?.Invoke(false);
            }
        }

        public Task SendTextAsync(string text) => SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text);

        public Task SendBinaryAsync(byte[] data) => SendAsync(data, WebSocketMessageType.Binary);

        /// <summary>
        /// Each send is one complete message. When the socket is not open, the data is discarded
        /// silently. Failures go to OnSendError instead of being thrown.
        /// </summary>
        private async Task SendAsync(byte[] data, WebSocketMessageType type)
        {
            try
            {
                if (socket != null && socket.State == WebSocketState.Open)
                {
                    await socket.SendAsync(data, type, true, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                OnSendError?.Invoke(e.Message);
            }
        }

        public async Task CloseAsync()
        {
            // The field is cleared before closing so that the receive loop sees a different socket
            // and does not raise a disconnect for an intended close.
            var ws = socket;
            socket = null;
            try
            {
                if (ws != null && ws.State == WebSocketState.Open)
                {
                    await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("高精关闭连接失败", e.ToString());
            }
            ws?.Dispose();
        }

        /// <summary>
        /// Removes every subscriber but leaves the connection as it is.
        /// </summary>
        public void ClearEventHandlers()
        {
            OnConnect = null;
            OnReceive = null;
            OnSendError = null;
        }
    }

    /// <summary>
    /// 字幕分享：连上房间后把字幕发给观看的人
    /// </summary>
    public class SubtitleSharingManager
    {
        private static readonly Lazy<SubtitleSharingManager> _instance = new(() => new SubtitleSharingManager());
        public static SubtitleSharingManager Instance => _instance.Value;

        public event Action? ConnectionSuccessA;
        public event Action? ConnectionFailedA;

        private ClientWebSocket? socket;

        /// <summary>
        /// Unlike WebSocketManager, this awaits only the handshake and has no receive loop.
        /// </summary>
        public async Task ConnectAsync(string url)
        {
            socket = new ClientWebSocket();
            try
            {
                await socket.ConnectAsync(new Uri(url), CancellationToken.None);
                ConnectionSuccessA?.Invoke();
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("字幕分享连接失败", e.ToString());
                ConnectionFailedA?.Invoke();
            }
        }

        /// <summary>
        /// This is fire-and-forget. Nothing is sent unless the socket is open, and errors are only
        /// logged.
        /// </summary>
        public async void Send(string json)
        {
            try
            {
                if (socket != null && socket.State == WebSocketState.Open)
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("字幕分享发送失败", e.ToString());
            }
        }

        public async Task DestroyConnectionAsync()
        {
            var ws = socket;
            socket = null;
            // The events are cleared here, unlike in WebSocketManager.CloseAsync, so subscribers
            // must attach again before the next ConnectAsync.
            ConnectionSuccessA = null;
            ConnectionFailedA = null;
            try
            {
                if (ws != null && ws.State == WebSocketState.Open)
                {
                    await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("字幕分享关闭失败", e.ToString());
            }
            ws?.Dispose();
        }
    }

    /// <summary>
    /// 字幕分享房间的接口（同一后台，即 NetworkManager）
    /// </summary>
    public static class ShareNetManager
    {
        /// <summary>
        /// Same base URL, headers and ApiException handling as NetworkManager.
        /// </summary>
        public static Task<T> PostAsync<T>(string url, object? body) => NetworkManager.PostAsync<T>(url, body);
    }
}
