/*
 * Posts content and reads the response line by line as it arrives. Each raw line goes to
 * onMessage, and onComplete runs at end of stream. A non-success status or an exception goes to
 * onError. Cancellation ends silently, without calling onError or onComplete.
 */
using System.IO;
using System.Net.Http;
using QualaRio.Utils;

namespace QualaRio.Network
{
    /// <summary>
    /// 流式 POST：响应逐行交给 onMessage，读完调 onComplete，出错调 onError
    /// </summary>
    public static class StreamRequestHandler
    {
        public static async Task StreamAsync(string url, HttpContent content, Action<string> onMessage, Action onComplete, Action<string> onError,
            CancellationToken cancellationToken = default, Dictionary<string, string>? headers = null)
        {
            try
            {
                // The timeout is infinite, so a long-lived stream is never cut off. Only the
                // cancellation token ends it early.
                using var client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
                using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // ResponseHeadersRead returns once the headers arrive, so lines are delivered
                // while the body is still streaming rather than after it is fully buffered.
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    onError("网络请求失败（" + (int)response.StatusCode + "）");
                    return;
                }
                using var reader = new StreamReader(await response.Content.ReadAsStreamAsync(cancellationToken));
                string? line;
                while ((line = await reader.ReadLineAsync(cancellationToken)) != null)
                {
                    // Lines are passed as they are. Any SSE field prefixes and blank separator
                    // lines are left for onMessage to handle.
                    onMessage(line);
                }
                onComplete();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("接口异常[流式请求]《===" + url + "===》", e.ToString());
                onError("网络请求失败，请稍后重试");
            }
        }
    }
}
