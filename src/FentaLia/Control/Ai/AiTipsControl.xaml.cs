/*
 * Shows how long a record lasted and how many lines it holds. On click it streams an AI summary of
 * all the record's original lines from the AI answer endpoint. The streamed chunks are joined into
 * one text, saved as AiAnswer JSON under the record's keyId, and the owning AiWindow is then told
 * to rebuild its view. Any failure that leaves no text restores the button so the user can retry.
 */
using FentaLia.HttpUtis;
using FentaLia.Model;
using FentaLia.Properties;
using FentaLia.SqliteBean;
using FentaLia.window;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;

namespace FentaLia.Control.Ai
{
    /// <summary>
    /// 还没有AI摘要时的提示页，点击后用AI回答接口生成摘要并保存
    /// </summary>
    public partial class AiTipsControl : UserControl
    {
        private readonly string keyId;
        private readonly List<HistoryListBean> historyListBeans;
        private readonly AiWindow aiWindow;

        public AiTipsControl(string keyId, string totalTime, List<HistoryListBean> historyListBeans, AiWindow aiWindow)
        {
            InitializeComponent();
            this.keyId = keyId;
            this.historyListBeans = historyListBeans;
            this.aiWindow = aiWindow;
            TbTips.Text = $"本次记录时长{totalTime}，共{historyListBeans.Count}条内容，暂无AI摘要";
        }

        private async void BrCreate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录");
                return;
            }
            // The button stays disabled until the request ends, so a second click cannot start a
            // parallel request.
            BrCreate.IsEnabled = false;
            TbCreate.Text = "生成中...";
            StringBuilder question = new();
            // Each original line is followed by '\n'. Lines "A" and "B" are sent as "A\nB\n".
            foreach (HistoryListBean item in historyListBeans)
            {
                question.Append(item.OriginalText).Append('\n');
            }
            var content = new StringContent(new JsonObject
            {
                ["txt"] = question.ToString(),
                ["trans_language"] = "",
                ["original_language"] = "",
                ["role"] = Settings.Default.AiRole ?? "",
            }.ToString(), Encoding.UTF8, "application/json");
            using var request = new HttpRequestMessage(HttpMethod.Post, HttpUrl.NewHttpURL + HttpUrl.AiAnswer) { Content = content };
            request.Headers.Add("Platform", OftenUtils.GetPlatform());
            request.Headers.Add("Version", SettingTagUtils.GetKeyValue(Config.Version));
            request.Headers.Add("Authorization", await OftenUtils.GetTokenAsync());
            StringBuilder summary = new();
            try
            {
                using var client = new HttpClient();
                // ResponseHeadersRead lets the body be read as a stream while the server is still
                // sending chunks.
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                using StreamReader reader = new(await response.Content.ReadAsStreamAsync());
                while (await reader.ReadLineAsync() is string line)
                {
                    if (line.StartsWith("data:"))
                    {
                        // Strips the "data:" prefix from streamed lines. Lines without the prefix
                        // are parsed as they are.
                        line = line[5..].Trim();
                    }
                    var dataBean = JsonConvert.DeserializeObject<NewResponse<AiAnswer>>(line);
                    // A line that deserializes to null is skipped. A line that is not JSON throws,
                    // and the catch ends reading.
                    if (dataBean == null)
                    {
                        continue;
                    }
                    // A nonzero code or missing data stops reading, but text gathered before that
                    // point is still saved.
                    if (dataBean.Code != 0 || dataBean.Data == null)
                    {
                        if (!string.IsNullOrEmpty(dataBean.Msg))
                        {
                            OftenUtils.ShowToast(dataBean.Msg);
                        }
                        break;
                    }
                    // Chunks "A", "@@", "B" join to "A\nB".
                    summary.Append(dataBean.Data.Content == "@@" ? "\n" : dataBean.Data.Content);
                }
            }
            catch (Exception ex)
            {
                OftenUtils.InsertLog("生成AI摘要发生异常", ex.ToString());
            }
            // Empty text, whether from an exception, an early stop or no chunks at all, restores
            // the button and saves nothing.
            if (summary.Length == 0)
            {
                OftenUtils.ShowToast("生成失败，请稍候再试");
                BrCreate.IsEnabled = true;
                TbCreate.Text = "生成AI摘要";
                return;
            }
            await Sqlite.AiSummaryManager.Instance.InsertData(keyId, JsonConvert.SerializeObject(new AiAnswer { Content = summary.ToString() }));
            aiWindow.InitView();
        }
    }
}
