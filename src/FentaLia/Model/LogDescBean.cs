/*
 * Holds five string values that describe one failed request: status code, response content,
 * network availability, ping result and IP. All are passed as text, so numbers and flags arrive
 * already formatted.
 */
namespace FentaLia.Model
{
    /// <summary>
    /// 接口异常时记录的网络情况
    /// </summary>
    public class LogDescBean
    {
        public LogDescBean(string statusCode, string content, string isNetworkAvailable, string ping, string ip)
        {
            StatusCode = statusCode;
            Content = content;
            IsNetworkAvailable = isNetworkAvailable;
            Ping = ping;
            Ip = ip;
        }

        public string StatusCode { get; set; }
        public string Content { get; set; }
        public string IsNetworkAvailable { get; set; }
        public string Ping { get; set; }
        public string Ip { get; set; }
    }
}
