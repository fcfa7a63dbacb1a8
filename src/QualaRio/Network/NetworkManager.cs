/*
 * Sends requests to the backend at the base address from OftenUtils.GetBaseUrl and unwraps the
 * Result of a BaseResponse envelope. GetAsync, PostAsync and UploadFileAsync each build a
 * RestRequest and pass it to ExecuteAsync. ExecuteAsync creates a fresh client with a per-call
 * timeout, attaches the headers from GetHeaders, and turns every failure into an ApiException. A
 * 401 response also clears the stored login data before the exception is thrown. StreamAsync sends
 * a JSON body and the same headers to StreamRequestHandler instead, and that path reports through
 * callbacks rather than exceptions.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Model;

namespace QualaRio.Network
{
    /// <summary>
    /// 接口异常（业务失败、状态码非200、网络异常）
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// Holds the HTTP status for transport failures: 401, any other non-200 status, or 0 when
        /// no status was received. It stays 0 for JSON parse failures and business failures.
        /// </summary>
        public int Code { get; }

        public ApiException(string message, int code = 0) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// 网络请求：地址取自设置 BaseUrl，结果为 BaseResponse 的 Result，失败抛 ApiException
    /// </summary>
    public static class NetworkManager
    {
        /// <summary>
        /// With a GET request, the parameters from AddParams go into the query string. The timeout
        /// is 30 seconds.
        /// </summary>
        public static async Task<T> GetAsync<T>(string url, object? param)
        {
            var request = new RestRequest(url, Method.Get);
            AddParams(request, param);
            return await ExecuteAsync<T>(request, 30);
        }

        public static async Task<T> PostAsync<T>(string url, object? body)
        {
            var request = new RestRequest(url, Method.Post);
            // A null body sends a POST with no content. Otherwise the body is serialized with
            // default Json.NET settings, so null members are included, unlike with
            // JsonUtil.Settings.
            if (body != null)
            {
                request.AddStringBody(JsonConvert.SerializeObject(body), DataFormat.Json);
            }
            return await ExecuteAsync<T>(request, 30);
        }

        /// <summary>
        /// The file goes under the form field name, and the param values are added as extra fields
        /// in the same POST. The timeout is 300 seconds instead of 30.
        /// </summary>
        public static async Task<T> UploadFileAsync<T>(string url, string filePath, string name, object? param)
        {
            var request = new RestRequest(url, Method.Post);
            request.AddFile(name, filePath);
            AddParams(request, param);
            return await ExecuteAsync<T>(request, 300);
        }

        /// <summary>
        /// 流式请求（SSE），逐行回调
        /// </summary>
        public static async Task StreamAsync(string url, object body, Action<string> onMessage, Action onComplete, Action<string> onError, CancellationToken cancellationToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            await StreamRequestHandler.StreamAsync(new Uri(new Uri(OftenUtils.GetBaseUrl()), url).ToString(), content, onMessage, onComplete, onError, cancellationToken, await GetHeaders());
        }

        /// <summary>
        /// A dictionary adds one parameter per entry. Any other object adds one per public
        /// property, using the property name and the value's ToString. Null values are passed as
        /// null.
        /// </summary>
        private static void AddParams(RestRequest request, object? param)
        {
            if (param == null)
            {
                return;
            }
            if (param is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    request.AddParameter(entry.Key.ToString()!, entry.Value?.ToString());
                }
                return;
            }
            foreach (var property in param.GetType().GetProperties())
            {
                request.AddParameter(property.Name, property.GetValue(param)?.ToString());
            }
        }

        /// <summary>
        /// The dictionary is built fresh on every call, so each request carries the current token
        /// and a new X-Request-ID. The Platform value is also sent as Referer.
        /// </summary>
        private static async Task<Dictionary<string, string>> GetHeaders()
        {
            return new Dictionary<string, string>
            {
                { "Platform", OftenUtils.GetPlatform() },
                { "Referer", OftenUtils.GetPlatform() },
                { "Authorization", await OftenUtils.GetTokenAsync() },
                { "Version", SettingTagUtils.GetKeyValue(Config.Version) },
                { "X-Request-ID", Guid.NewGuid().ToString() }
            };
        }

        private static async Task<T> ExecuteAsync<T>(RestRequest request, int timeout)
        {
            // A new client is made per request, so a changed base URL or timeout applies to the
            // very next call.
            var options = new RestClientOptions(OftenUtils.GetBaseUrl())
            {
                Timeout = TimeSpan.FromSeconds(timeout),
            };
            using var restClient = new RestClient(options);
            foreach (var header in await GetHeaders())
            {
                request.AddHeader(header.Key, header.Value);
            }
            var response = await restClient.ExecuteAsync(request);
            // 401 is handled before the general status check, so it clears login data and carries
            // code 401 instead of being logged.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                OftenUtils.ClearData();
                throw new ApiException("登录已过期，请重新登录", 401);
            }
            // Any other status, even another 2xx, and a 200 with an empty body are logged and
            // turned into a message by GetStatusMessage.
            if (response.StatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(response.Content))
            {
                OftenUtils.InsertLog("接口异常《===" + request.Resource + "===》", response.StatusCode + " " + response.ErrorMessage);
                throw new ApiException(GetStatusMessage(response.StatusCode), (int)response.StatusCode);
            }
            BaseResponse<T>? result;
            try
            {
                result = JsonConvert.DeserializeObject<BaseResponse<T>>(response.Content);
            }
            catch (JsonException e)
            {
                OftenUtils.InsertLog("接口异常[结果解析json失败]《===" + request.Resource + "===》", e.ToString());
                throw new ApiException("数据解析失败");
            }
            // A body of literal null deserializes to null. That case and IsSucceed being false
            // both throw, using the server's Message when there is one.
            if (result == null || !result.IsSucceed)
            {
                throw new ApiException(result?.Message ?? "数据解析失败");
            }
            return result.Result;
        }

        private static string GetStatusMessage(HttpStatusCode code)
        {
            // Status 0 gives the generic retry text. For example, 500 gives 网络请求失败（500）.
            return code == 0 ? "网络请求失败，请稍后重试" : "网络请求失败（" + (int)code + "）";
        }
    }
}
