using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using WpfAppTest;
using WpfAppTest.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FentaLia.Tests.Support;

/// <summary>
/// The product backend for a test: an HttpListener on 127.0.0.1 (free port) answering every
/// request with what the test's handler returns, recording each request. While it runs the
/// app's BaseUrl setting points at it; Dispose stops it and restores the setting.
/// </summary>
public sealed class LocalServer : IDisposable
{
    public record Request(string Method, string PathAndQuery, Dictionary<string, string> Headers, string Body);

    private readonly HttpListener listener = new();
    private readonly Func<Request, (int Status, string Body)> handler;
    private readonly string oldBaseUrl;

    /// <summary>
    /// Concurrent because the listener loop enqueues while the test thread reads.
    /// </summary>
    public ConcurrentQueue<Request> Requests { get; } = new();
    public string Url { get; }

    public LocalServer(Func<Request, (int Status, string Body)> handler)
    {
        this.handler = handler;
        // Binding port 0 makes the OS pick a free port; the probe is released so HttpListener can
        // take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Task.Run(Loop);
        // Read before overwriting so Dispose can restore it. The setting is process-wide, which is
        // why tests run serially.
        oldBaseUrl = SettingTagUtils.GetKeyValue(Config.BaseUrl);
        SettingTagUtils.UpdateAppConfig(Config.BaseUrl, Url);
        // the error log's public-IP lookup stays on this machine too (nothing listens on port 1)
        SettingTagUtils.UpdateAppConfig(Config.IpUrl, "http://127.0.0.1:1/");
    }

    private async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Stop is called, which ends the loop.
            try { context = await listener.GetContextAsync(); }
            catch { return; }
            using var reader = new StreamReader(context.Request.InputStream);
            var headers = context.Request.Headers.AllKeys.ToDictionary(k => k!, k => context.Request.Headers[k] ?? "");
            // The body is read before the handler runs, so handlers can inspect it.
            var request = new Request(context.Request.HttpMethod, context.Request.Url!.PathAndQuery, headers, await reader.ReadToEndAsync());
            Requests.Enqueue(request);
            var (status, body) = handler(request);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            var bytes = System.Text.Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes);
            // Requests are served one at a time.
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        SettingTagUtils.UpdateAppConfig(Config.BaseUrl, oldBaseUrl);
        // Stopping ends the pending GetContextAsync, and with it the background loop.
        listener.Stop();
        listener.Close();
    }
}
