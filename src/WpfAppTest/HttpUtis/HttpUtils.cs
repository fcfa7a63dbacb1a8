/*
 * Wraps RestSharp calls to the backend and turns every outcome into a BaseResponse<T>. Each of the
 * three public request methods builds a fresh client on OftenUtils.GetBaseUrl(), can add Platform,
 * Referer, Authorization, Version and X-Request-ID headers, executes the request, and then sorts
 * the result into success, business failure, 401, empty body, non-200, or exception. Every path
 * except 401 writes an entry through LogManager under Contants.HttpLog. Failure entries carry a
 * JSON diagnostic from GetLogDesc, which checks network availability, pings Contants.PingUrl and
 * fetches the public IP. A 401 clears stored data. A decoded response with IsSucceed false goes to
 * OtherLogin, which can replace the UI with a login window, guarded by the IsCreateLogin setting.
 */
using FentaLia.Model;
using FentaLia.Sqlite;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Model;
using HttpMethod = System.Net.Http.HttpMethod;

namespace WpfAppTest.HttpUtis
{
    /// <summary>
    /// Http请求
    /// </summary>
    public static class HttpUtils
    {
        #region Post请求

        /// <summary>
        /// Post请求(普通请求)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<BaseResponse<T>> BasePost<T>(string json, string url, bool isHaveHead = true, int timeout = 30)
        {
            // Options are built per call, so the timeout argument applies only to this request and
            // is in seconds; for example, timeout 10 gives a 10-second limit and the default is
            // 30.
            var options = new RestClientOptions(OftenUtils.GetBaseUrl())
            {
                Timeout = TimeSpan.FromSeconds(timeout),
            };
            // A new client for every call means the default headers added below stay attached to
            // this request only and never reach other calls.
            var restClient = new RestClient(options);
            var request = new RestRequest(url, Method.Post);
            // The body arrives already serialized, so the caller is responsible for producing
            // valid JSON.
            request.AddJsonBody(json);
            // The header block sits outside the try, so an exception from GetTokenAsync or from
            // reading the Version setting propagates to the caller instead of becoming an error
            // response.
            if (isHaveHead)
            {
                restClient.AddDefaultHeader("Platform", OftenUtils.GetPlatform());
                restClient.AddDefaultHeader("Referer", OftenUtils.GetPlatform());
                // The token is awaited on every call and sent as-is in Authorization; no scheme
                // prefix is added here.
                var token = await OftenUtils.GetTokenAsync();
                restClient.AddDefaultHeader("Authorization", token);
                var version = SettingTagUtils.GetKeyValue(Config.Version);
                restClient.AddDefaultHeader("Version", version);
                // A fresh GUID is generated for every call, so no two requests share an
                // X-Request-ID.
                restClient.AddDefaultHeader("X-Request-ID", Guid.NewGuid().ToString());
            }
            try
            {
                // The timing covers only ExecuteAsync, not header setup or the logging afterwards;
                // TotalSeconds is later logged as a fractional string such as "0.4231".
                var startTime = DateTime.Now; 
                // RestSharp's ExecuteAsync normally reports transport failures inside the response
                // rather than throwing, so an unreachable server usually arrives with StatusCode 0
                // and takes the non-200 branch; the catch handles other exceptions.
                var response = await restClient.ExecuteAsync<BaseResponse<T>>(request);
                var endTime = DateTime.Now; // 记录接口请求结束时间
                var elapsedTime = endTime - startTime; // 计算接口请求花费时间
                if (response != null)
                {
                    // 401 is tested before 200, so an expired token clears local data and returns
                    // the Config.TokenError response without writing any log entry.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        OftenUtils.ClearData();
                        return GetTokenErrorResponse<T>();
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Data is null when the body is empty or cannot be deserialized into
                        // BaseResponse<T>, even if the status is 200.
                        if (response.Data != null)
                        {
                            var result = response.Data;
                            // IsSucceed is the server's business-level flag; a 200 with IsSucceed
                            // false is still returned unchanged, only logged with Config.IsFalse.
                            if (result.IsSucceed)
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》", JsonUtils.ObjectToJson(result), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsTrue, Contants.HttpLog);
                            }
                            else
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》", JsonUtils.ObjectToJson(result), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                                // Passes the server message so OtherLogin can spot the
                                // login-from-another-device rejection and swap to the login
                                // window.
                                OtherLogin(result.Message);
                            }
                            return result;
                        }
                        else
                        {
                            // The diagnostic carries the status name, for example "OK", and an
                            // empty content string.
                            var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                            await LogManager.Instance.InsertLog($"接口异常[结果解析json为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                            return GetErrorResponse<T>();
                        }
                    }
                    else
                    {
                        // Every status other than 200 and 401 lands here, including 0 when no HTTP
                        // response was received.
                        var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                        await LogManager.Instance.InsertLog($"接口异常[StatusCode非200]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                        return GetErrorResponse<T>();
                    }

                }
                else
                {
                    // Both diagnostic fields are empty because there is neither a status nor an
                    // exception to report.
                    var logStr = await GetLogDesc("", "");
                    await LogManager.Instance.InsertLog($"接口异常[response为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                    return GetErrorResponse<T>();
                }
            }
            catch (Exception ex)
            {
                // Logs the full ex.ToString() with stack trace; the elapsed time is unknown in the
                // catch, so the duration field is "".
                var logStr = await GetLogDesc("", ex.ToString());
                await LogManager.Instance.InsertLog($"接口异常[其他异常]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), "", Config.IsFalse, Contants.HttpLog);
                return GetErrorResponse<T>();
            }
        }

        #endregion Post请求

        #region Get请求

        /// <summary>
        /// Get请求(普通请求)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static async Task<BaseResponse<T>> BaseGetAsync<T>(string url, Dictionary<string, string>? parameters = null, bool isHaveHead = true, int timeout = 30)
        {
            // Same per-call client and timeout setup as BasePost, but with no request body.
            var options = new RestClientOptions(OftenUtils.GetBaseUrl())
            {
                Timeout = TimeSpan.FromSeconds(timeout),
            };
            var restClient = new RestClient(options);
            var request = new RestRequest(url, Method.Get);
            // A null dictionary means the request is sent with no extra parameters.
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    // On a GET request RestSharp puts these parameters in the query string, so
                    // {"page":"1"} becomes ?page=1; Dictionary keys cannot repeat, so each name
                    // appears once.
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // This header block is identical to the one in BasePost and BasePostFile; a header
            // change has to be made in all three.
            if (isHaveHead)
            {
                restClient.AddDefaultHeader("Platform", OftenUtils.GetPlatform());
                restClient.AddDefaultHeader("Referer", OftenUtils.GetPlatform());
                var token = await OftenUtils.GetTokenAsync();
                restClient.AddDefaultHeader("Authorization", token);
                var version = SettingTagUtils.GetKeyValue(Config.Version);
                restClient.AddDefaultHeader("Version", version);
                restClient.AddDefaultHeader("X-Request-ID", Guid.NewGuid().ToString());
            }
            try
            {
                var startTime = DateTime.Now; // 记录接口请求开始时间
                var response = await restClient.ExecuteAsync<BaseResponse<T>>(request);
                var endTime = DateTime.Now; // 记录接口请求结束时间
                var elapsedTime = endTime - startTime; // 计算接口请求花费时间
                if (response != null)
                {
                    // Same 401 handling as BasePost: stored data is cleared and no log entry is
                    // written.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        OftenUtils.ClearData();
                        return GetTokenErrorResponse<T>();
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        if (response.Data != null)
                        {
                            var result = response.Data;
                            if (result.IsSucceed)
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》",
                                JsonUtils.ObjectToJson(result)
                                , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsTrue, Contants.HttpLog);
                            }
                            else
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》",
                                JsonUtils.ObjectToJson(result)
                                , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                                // Business failures from GET calls can also trigger the forced
                                // return to the login window.
                                OtherLogin(result.Message);
                            }
                            return result;
                        }
                        else
                        {
                            var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                            await LogManager.Instance.InsertLog($"接口异常[结果解析json为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                            return GetErrorResponse<T>();
                        }
                    }
                    else
                    {
                        var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                        await LogManager.Instance.InsertLog($"接口异常[StatusCode非200]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                        return GetErrorResponse<T>();
                    }
                }
                else
                {
                    // Reached only if ExecuteAsync returns null; the diagnostic has no status and
                    // no content.
                    var logStr = await GetLogDesc("", "");
                    await LogManager.Instance.InsertLog($"接口异常[response为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                    return GetErrorResponse<T>();
                }
            }
            catch (Exception ex)
            {
                // As in BasePost, the whole exception text goes into the diagnostic JSON.
                var logStr = await GetLogDesc("", ex.ToString());
                await LogManager.Instance.InsertLog($"接口异常[其他异常]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), "", Config.IsFalse, Contants.HttpLog);
                return GetErrorResponse<T>();
            }
        }

        #endregion Get请求

        #region Post 文件请求

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<BaseResponse<T>> BasePostFile<T>(string url,string filePath, bool isHaveHead = false)
        {
            // Uploads use a fixed 5-minute timeout; this method has no timeout parameter.
            var options = new RestClientOptions(OftenUtils.GetBaseUrl())
            {
                Timeout = TimeSpan.FromMinutes(5),
            };
            var restClient = new RestClient(options);
            var request = new RestRequest(url, Method.Post);
            // The file at filePath is sent as a multipart form part named "file".
            request.AddFile("file", filePath);
            // isHaveHead defaults to false here, so uploads go without Authorization or the other
            // headers unless the caller asks for them.
            if (isHaveHead)
            {
                restClient.AddDefaultHeader("Platform", OftenUtils.GetPlatform());
                restClient.AddDefaultHeader("Referer", OftenUtils.GetPlatform());
                var token = await OftenUtils.GetTokenAsync();
                restClient.AddDefaultHeader("Authorization", token);
                var version = SettingTagUtils.GetKeyValue(Config.Version);
                restClient.AddDefaultHeader("Version", version);
                restClient.AddDefaultHeader("X-Request-ID", Guid.NewGuid().ToString());
            }
            try
            {
                var startTime = DateTime.Now; // 记录接口请求开始时间
                var response = await restClient.ExecuteAsync<BaseResponse<T>>(request);
                var endTime = DateTime.Now; // 记录接口请求结束时间
                var elapsedTime = endTime - startTime; // 计算接口请求花费时间
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        OftenUtils.ClearData();
                        return GetTokenErrorResponse<T>();
                    }
                    // From here on the result handling matches BasePost exactly.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        if (response.Data != null)
                        {
                            var result = response.Data;
                            if (result.IsSucceed)
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》",
                                    JsonUtils.ObjectToJson(result)
                                    , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsTrue, Contants.HttpLog);
                            }
                            else
                            {
                                await LogManager.Instance.InsertLog($"接口请求《==={request.Resource}===》",
                                    JsonUtils.ObjectToJson(result)
                                    , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                                OtherLogin(result.Message);
                            }
                            return result;
                        }
                        else
                        {
                            var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                            await LogManager.Instance.InsertLog($"接口异常[结果解析json为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                            return GetErrorResponse<T>();
                        }
                    }
                    else
                    {
                        var logStr = await GetLogDesc(response.StatusCode.ToString(), "");
                        await LogManager.Instance.InsertLog($"接口异常[StatusCode非200]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                        return GetErrorResponse<T>();
                    }
                }
                else
                {
                    var logStr = await GetLogDesc("", "");
                    await LogManager.Instance.InsertLog($"接口异常[response为空]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), $"{elapsedTime.TotalSeconds}", Config.IsFalse, Contants.HttpLog);
                    return GetErrorResponse<T>();
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged here, unlike the other two methods, so upload failures
                // are recorded without a stack trace.
                var logStr = await GetLogDesc("", ex.Message.ToString());
                await LogManager.Instance.InsertLog($"接口异常[其他异常]《==={request.Resource}===》",
                            logStr
                            , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), "", Config.IsFalse, Contants.HttpLog);
                return GetErrorResponse<T>();
            }
        }

        #endregion Post 文件请求

        #region 错误类返回

        /// <summary>
        /// Shared by every non-401 failure path: IsSucceed is false, Data keeps its default, and
        /// the fixed message is meant for display to the user.
        /// </summary>
        private static BaseResponse<T> GetErrorResponse<T>()
        {
            var result = new BaseResponse<T>
            {
                IsSucceed = false,
                Message = "可能网络异常，请稍后再试，或联系客服微信：support_demo解决"
            };
            return result;
        }

        /// <summary>
        /// Callers can tell an authentication failure apart from the generic failure by comparing
        /// Message with Config.TokenError.
        /// </summary>
        private static BaseResponse<T> GetTokenErrorResponse<T>()
        {
            var result = new BaseResponse<T>
            {
                IsSucceed = false,
                Message = Config.TokenError
            };
            return result;
        }

        #endregion 错误类返回

        #region 其他方式登录

        /// <summary>
        /// Acts only when the IsCreateLogin setting reads false and the message mentions another
        /// device; in every other case it does nothing.
        /// </summary>
        private static void OtherLogin(string msg)
        {
            try
            {
                // Convert.ToBoolean turns null into false and parses "True" or "False" without
                // regard to case; any other stored text throws FormatException, which the catch
                // below logs, and then no window opens.
                if (!Convert.ToBoolean(SettingTagUtils.GetKeyValue(Config.IsCreateLogin)))
                {
                    //判断IsCreateLogin =false 该参数用来创建登录窗口
                    if (!string.IsNullOrEmpty(msg) && msg.Contains("其他设备登录"))
                    {
                        // Invoke runs the window swap synchronously on the UI thread, because the
                        // request may finish on a pool thread. MainWindow is reassigned before the
                        // other windows close, so closing the old main window does not trigger
                        // WPF's OnMainWindowClose shutdown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 创建登录窗口
                            LoginWindow loginWindow = new();

                            // 设置登录窗口为应用程序的MainWindow
                            Application.Current.MainWindow = loginWindow;

                            // 关闭应用程序中除了登录窗口外的所有窗口
                            for (int i = Application.Current.Windows.Count - 1; i >= 0; i--)
                            {
                                // The loop runs backward because each Close removes that window
                                // from Application.Current.Windows, which would shift the indexes
                                // in a forward loop.
                                var window = Application.Current.Windows[i];
                                if (window != loginWindow)
                                {
                                    window.Close();
                                }
                            }

                            // 显示登录窗口
                            loginWindow.Show();
                            // Stored data is cleared only after the login window is shown, so the
                            // user sees the login screen before the toast appears.
                            OftenUtils.ClearData();
                            OftenUtils.ShowToast(msg);
                            // Setting IsCreateLogin to true stops later responses carrying the
                            // same message from opening another login window.
                            SettingTagUtils.UpdateAppConfig(Config.IsCreateLogin, Config.IsTrue);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a problem during the window swap never
                // changes what the request method returns.
                OftenUtils.InsertLog("发生异常", ex.ToString());
            }
        }

        #endregion 其他方式登录

        #region 其他

        /// <summary>
        /// Uses the synchronous Ping.Send with its default timeout, so the calling thread blocks
        /// until a reply arrives or the timeout expires.
        /// </summary>
        public static string GetPing()
        {
            using (var ping = new Ping())
            {
                try
                {
                    PingReply reply = ping.Send(Contants.PingUrl);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        // Address can be null, hence the null-conditional; the buffer length is
                        // the size of the echoed payload.
                        return $"ping成功：Address：{reply.Address?.ToString()} Roundtrip Time：{reply.RoundtripTime}ms Buffer Size：{reply.Buffer.Length}bytes";
                    }
                    else
                    {
                        // Any status other than Success, such as TimedOut, produces this fixed
                        // text.
                        return $"ping失败：- 1";
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are turned into text, so GetPing always returns a string instead
                    // of throwing.
                    return $"ping失败：- 1{ex.ToString()}";
                }
            }
        }

        public static async Task<string> GetPublicIPAddressAsync()
        {
            // When no network interface is up, the method skips the HTTP call entirely and returns
            // the unavailable message.
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    using (HttpClient client = new ())
                    {
                        // The lookup URL is read from settings on every call, and the HttpClient
                        // is created and disposed each time.
                        string responseBody = await client.GetStringAsync(SettingTagUtils.GetKeyValue(Config.IpUrl));
                        // Takes the text between the first "Address: " (9 characters, hence +9)
                        // and the last "</body>"; for example, "...Address: X</body>" yields "X".
                        int first = responseBody.IndexOf("Address: ") + 9;
                        int last = responseBody.LastIndexOf("</body>");
                        return responseBody.Substring(first, last - first);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including out-of-range indexes from a page in a different
                    // shape, becomes this message instead of an exception.
                    return $"获取ip失败：{ex.ToString()}";
                }
            }
            else
            {
                return $"获取ip失败：网络不可用";
            }
        }

        /// <summary>
        /// Called only on failure paths. It runs a blocking ping and an HTTP fetch, so writing one
        /// error log can take extra time, up to the ping timeout plus the IP lookup.
        /// </summary>
        public static async Task<string> GetLogDesc(string statsCode,string content)
        {
            // Network availability is recorded as "True" or "False" text, matching the string
            // fields of the diagnostic.
            var isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable().ToString();
            var ping = GetPing();
            var ipStr = await GetPublicIPAddressAsync();
            // The argument order must match LogDescBean's constructor: status, content,
            // availability, ping, IP.
            var logDescBean = new LogDescBean(statsCode, content, isNetworkAvailable, ping, ipStr);
            // The diagnostic is serialized to JSON so it can be stored as one string column in the
            // log entry.
            return JsonUtils.ObjectToJson(logDescBean);
        }

        #endregion 其他
    }
}
