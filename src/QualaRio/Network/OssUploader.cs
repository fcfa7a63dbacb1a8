/*
 * Uploads a local file to Alibaba Cloud OSS in one PUT request, signed with temporary STS
 * credentials. Any exception is logged and reported as a false result.
 */
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using QualaRio.Utils;

namespace QualaRio.Network
{
    /// <summary>
    /// 用后台给的临时凭证（STS）把文件 PUT 到阿里云 OSS
    /// </summary>
    public static class OssUploader
    {
        public static async Task<bool> UploadToOssAsync(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
            string region, string bucketName, string objectName, string filePath)
        {
            try
            {
                string host = endpoint.Replace("https://", "").Replace("http://", "").TrimEnd('/');
                // The "r" format gives the RFC 1123 form that the Date header needs.
                string date = DateTime.UtcNow.ToString("r");
                string contentType = "application/octet-stream";
                // The string to sign is the verb, an empty Content-MD5, Content-Type, Date, the
                // x-oss security token header and the resource. Each part must match the headers
                // sent below, or the signature will not verify.
                string toSign = $"PUT\n\n{contentType}\n{date}\nx-oss-security-token:{securityToken}\n/{bucketName}/{objectName}";
                using var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret));
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));

                using var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
                using var request = new HttpRequestMessage(HttpMethod.Put, $"https://{bucketName}.{host}/{objectName}")
                {
                    Content = new ByteArrayContent(await File.ReadAllBytesAsync(filePath))
                };
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
                request.Headers.TryAddWithoutValidation("Date", date);
                request.Headers.TryAddWithoutValidation("x-oss-security-token", securityToken);
                request.Headers.TryAddWithoutValidation("Authorization", $"OSS {accessKeyId}:{signature}");
                using var response = await client.SendAsync(request);
                // A non-success status returns false without logging. Only exceptions reach the
                // log.
                return response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("OSS上传失败", e.ToString());
                return false;
            }
        }
    }
}
