/*
 * Hosts an AI chat window in which a WebView2 page, served from the local Html folder, draws the
 * conversation, while WPF controls handle typing, attachments and saved sessions. A send goes
 * through UserMessage, which stores the user record and posts it to the page, and then through
 * StartAi, which streams the reply. Streamed chunks collect in jsBuffer, and a 33 ms timer flushes
 * them to the page; when the stream completes, the full reply is stored and the controls are
 * enabled again. The live chat is kept in AiChatRecordManager, while saved sessions live under a
 * timestamp key in AiSessionRecordManager. SelectKeyId chooses which store reads and writes use,
 * and AppStorage's AiChatId carries the server session id from one message to the next.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using FentaLia.Model;
using FentaLia.NetBean;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using FentaLia.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SOLVODEX_MEET.Utils;
using QualaRio.Network;
using QualaRio.Sqlite;
using QualaRio.Utils;
namespace FentaLia.WindowXaml
{
    /// <summary>
    /// AiChatWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AiChatWindow : Window
    {
        /// <summary>
        /// Token source for the running reply stream. StartAi cancels any earlier stream before
        /// creating a new one, ParseSseLine cancels it when a balance line arrives, and closing the
        /// window cancels and disposes it.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Holds streamed text that has not yet been sent to the page. AppendToWebView adds to it
        /// and SendAiMessage empties it, both under a lock on this same object.
        /// </summary>
        private readonly StringBuilder jsBuffer = new();
        /// <summary>
        /// Builds the whole reply of the current stream so that onComplete can store it as a single
        /// record. StartAi clears it before each stream starts.
        /// </summary>
        private readonly StringBuilder contentBuilder = new();
        /// <summary>
        /// One-shot flush timer. It is started by the first append after a flush and stopped again
        /// inside every tick, so it never repeats on its own. It stays null until InitTimer runs
        /// after the WebView is set up.
        /// </summary>
        private DispatcherTimer? jsTimer;
        /// <summary>
        /// Set when the window closes. From then on, InvokeJsAsync drops every script instead of
        /// calling into the WebView.
        /// </summary>
        private bool isClosed = false;
        /// <summary>
        /// True while a flush is pending, so that further appends only add to the buffer and do not
        /// restart the timer.
        /// </summary>
        private bool jsScheduled;
        /// <summary>
        /// Url of an uploaded PDF waiting to be sent. An empty value means no file is attached.
        /// UserMessage consumes it, and the delete icon, OpenFile and UploadFile clear it.
        /// </summary>
        private string uploadFileId = "";
        /// <summary>
        /// Image attachments shown in IcImage. UserMessage sends an image only if its FileId is
        /// set, meaning its upload has succeeded.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<UploadImageBean> ImageItems = [];
        private readonly System.Collections.ObjectModel.ObservableCollection<SessionBean> SessionBeans = [];
        /// <summary>
        /// KeyId of the saved session that is currently shown. An empty value means the live,
        /// unsaved chat, and record reads and writes then go to AiChatRecordManager instead of
        /// AiSessionRecordManager.
        /// </summary>
        private string SelectKeyId = "";
        /// <summary>
        /// True once a saved session has been loaded. Button_Click_5 uses it to preselect that
        /// session in the list.
        /// </summary>
        private bool IsLoadOld = false;


        /// <summary>
        /// The one open chat window. ShowWindow reuses it while it is still loaded and creates a
        /// new one once it has been closed.
        /// </summary>
        private static AiChatWindow? _instance;
        public static void ShowWindow()
        {
            // A window that has been closed is no longer loaded, so this check replaces it rather
            // than trying to show a closed window again.
            if (_instance == null || !_instance.IsLoaded)
            {
                _instance = new AiChatWindow();
                _instance.Topmost = true;
                _instance.Show();
            }
            else
            {
                // A minimized window is restored before Activate so that it actually comes into
                // view.
                if (_instance.WindowState == WindowState.Minimized)
                    _instance.WindowState = WindowState.Normal;

                _instance.Topmost = true;
                _instance.Activate();
            }
        }
        public static void CloseWindow()
        {
            _instance?.Close();
        }

        /// <summary>
        /// The list controls are bound to the two collections here, so that later Clear and Add
        /// calls on them update the UI directly.
        /// </summary>
        public AiChatWindow()
        {
            InitializeComponent();
            IcImage.ItemsSource = ImageItems;
            LbSession.ItemsSource = SessionBeans;
            this.Loaded += AiChatWindow_Loaded;
            this.Closed += AiChatWindow_Closed;
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        /// <summary>
        /// Marks every exception that reaches this dispatcher as handled. That dispatcher is the
        /// one for the UI thread, so failures raised in handlers elsewhere on that thread are
        /// swallowed as well.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Creates the timer only after the WebView has been set up. If the setup throws, the error
        /// is swallowed, InitTimer never runs, and jsTimer stays null.
        /// </summary>
        private async void AiChatWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await InitWebViewAsync();
                InitTimer();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when base.OnClosed raises Closed. It sets the closed flag first so that no more
        /// scripts are queued, then stops the flush timer and cancels any stream still running.
        /// </summary>
        private void AiChatWindow_Closed(object? sender, EventArgs e)
        {
            isClosed = true;
            jsTimer?.Stop();
            jsTimer = null;

            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }

        /// <summary>
        /// 33 ms gives roughly thirty flushes a second. Chunks that arrive inside one interval, for
        /// example "Hel", "lo" and " world", reach the page as a single receiveMessage("Hello
        /// world") call.
        /// </summary>
        private void InitTimer()
        {
            jsTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(33)
            };

            jsTimer.Tick += (_, _) => { SendAiMessage(); };
        }

        private async Task InitWebViewAsync()
        {
            // Passes browser flags that turn off the listed Edge features for this embedded
            // instance.
            var options = new CoreWebView2EnvironmentOptions(
                "--disable-features=" +
                "msSmartScreenProtection," +
                "msEdgeNewTabPage," +
                "msWebOOUI," +
                "msWebView2EnableNetworkServiceInProcess"
            );
            // Keeps the WebView2 profile under LocalApplicationData\FentaLia\WebView2 instead of
            // next to the executable.
            string userData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FentaLia", "WebView2");
            var env = await CoreWebView2Environment.CreateAsync(null, userData, options);

            await WebView.EnsureCoreWebView2Async(env);
            WebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
                "app.local",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html"),
                CoreWebView2HostResourceAccessKind.Allow
            );
            // Both handlers are attached before Source is set, so the first navigation's messages
            // and its DOMContentLoaded event are not missed.
            RegisterJsMessage(WebView.CoreWebView2);
            WebView.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
            WebView.Source = new Uri("https://app.local/index.html");
        }

        public void RegisterJsMessage(CoreWebView2 webView)
        {
            // Wraps the async handler so that an exception from any action is swallowed instead of
            // escaping from an async event handler.
            webView.WebMessageReceived += async (s, e) =>
            {
                try
                {
                    await OnJsMessageAsync(s, e);
                }
                catch (Exception)
                {
                }
            };
        }
        /// <summary>
        /// Fills the page once on first load. Live, unsaved records take priority. If there are
        /// none, the most recently saved session is reopened, its server session id is restored
        /// into AiChatId, and SelectKeyId is pointed at it so that new messages are saved under
        /// that session.
        /// </summary>
        private async void CoreWebView2_DOMContentLoaded(object? sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            List<AiChatRecord> aiChatRecords = await AiChatRecordManager.Instance.GetDataAsyn();
            if (aiChatRecords != null && aiChatRecords.Count > 0)
            {
                string json = JsonConvert.SerializeObject(aiChatRecords);
                await InvokeJsAsync("loadRecord(" + json + ");");
            }
            else
            {
                string lastKeyId = await AiSessionManager.Instance.GetLastKeyIdAsync();
                if (!string.IsNullOrEmpty(lastKeyId))
                {
                    SessionBean sessionBean = await AiSessionManager.Instance.GetDataByKeyId(lastKeyId);
                    if (sessionBean != null && !string.IsNullOrWhiteSpace(sessionBean.SessionId))
                    {
                        // The session id is stored as text, so it is only put back when it parses
                        // as a long. A non-numeric value leaves AiChatId as it was.
                        if (long.TryParse(sessionBean.SessionId, out long result))
                        {
                            AppStorage.Instance.Put("AiChatId", result);
                        }
                    }
                    SelectKeyId = lastKeyId;
                    IsLoadOld = true;

                    List<AiChatRecord> value = await AiSessionRecordManager.Instance.GetDataByKeyId(lastKeyId);
                    string json = JsonConvert.SerializeObject(value);
                    await InvokeJsAsync($"loadRecord({json});");
                }
            }
            // Detaches after the first load, so later reloads of the page do not push the history
            // into it again.
            WebView.CoreWebView2.DOMContentLoaded -= CoreWebView2_DOMContentLoaded;
        }

        /// <summary>
        /// The page posts JSON holding an Action and an Id, and both must be non-empty. Id carries
        /// a different payload for each action: a directive name, base64 data, a path relative to
        /// Html, or a record id. Actions not listed here are ignored.
        /// </summary>
        private async Task OnJsMessageAsync(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<JsMethod>(e.WebMessageAsJson);
                if (message != null)
                {
                    string action = message.Action;
                    string id = message.Id;
                    if (!string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(id))
                    {
                        switch (action)
                        {
                            case "sendFileDirective":
                                HandleFileDirective(id);
                                break;
                            case "saveImage":
                                await HandleSaveImageAsync(id);
                                break;
                            case "saveFile":
                                await HandleSaveHtmlAsync(id);
                                break;
                            case "previewImage":
                                HandlePreviewImage(id);
                                break;
                            case "copyMessage":
                            case "handleReference":
                                await HandleChatActionAsync(action, id);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the history picker, the PDF picker or the image picker on the UI thread.
        /// </summary>
        private void HandleFileDirective(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            // BtCzOpen is disabled while a reply streams or an upload runs, so page requests
            // arriving then are dropped, just as the attach button itself is blocked.
            if (!BtCzOpen.IsEnabled)
                return;

            Dispatcher.Invoke(() =>
            {
                switch (id)
                {
                    case "history":
                        OpenSelectRecordWindow();
                        break;
                    case "file":
                        OpenFile(true);
                        break;
                    case "photo":
                        OpenFile(false);
                        break;
                }
            });
        }

        private async Task HandleSaveImageAsync(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return;

            await FileUtils.Base64ToFile(base64);
        }

        private async Task HandleSaveHtmlAsync(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return;

            await FileUtils.Base64ToHtmlFile(base64);
        }

        private void HandlePreviewImage(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                return;

            // A trailing separator is appended before the prefix test. A path into a sibling
            // folder such as Html2 then fails the check, as does a relative path like ../x.png
            // that resolves outside Html.
            string htmlDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html"));
            string htmlRoot = Path.EndsInDirectorySeparator(htmlDir) ? htmlDir : htmlDir + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(htmlDir, relativePath));
            if (!fullPath.StartsWith(htmlRoot, StringComparison.OrdinalIgnoreCase))
                return;
            if (!File.Exists(fullPath))
                return;

            // Opens the file with its associated application through the shell.
            Process.Start(new ProcessStartInfo(fullPath)
            {
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Record ids are DateTime ticks, so an Id that does not parse as a long is ignored. The
        /// record is read from the session store when a saved session is shown, and from the live
        /// store otherwise.
        /// </summary>
        private async Task HandleChatActionAsync(string action, string id)
        {
            AiChatRecord? record;
            if (!long.TryParse(id, out long result))
                return;
            if (!string.IsNullOrEmpty(SelectKeyId))
            {
                record = await AiSessionRecordManager.Instance.GetDataByIdAsync(result);
            }
            else
            {
                record = await AiChatRecordManager.Instance.GetDataByIdAsync(result);
            }
            if (record == null)
                return;

            switch (action)
            {
                case "copyMessage":
                    if (!string.IsNullOrEmpty(record.message))
                    {
                        OftenUtlis.CopyText(record.message);
                    }
                    break;

                case "handleReference":
                    // Moves to the UI thread because HandleReference changes controls and the
                    // bound ImageItems.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        HandleReference(record);
                    });
                    break;
            }
        }

        /// <summary>
        /// Puts an earlier message's attachment back into the composer so it can be sent again.
        /// messageType 1 means a PDF and 2 means images, the same values UserMessage assigns. Any
        /// other type does nothing.
        /// </summary>
        private void HandleReference(AiChatRecord record)
        {
            if (record.messageType == 1)
            {
                if (!string.IsNullOrEmpty(record.fileId))
                {
                    uploadFileId = record.fileId;
                    BrFile.Visibility = Visibility.Visible;
                    TbFileName.Text = record.fileName;
                    LoadingFile.Visibility = Visibility.Collapsed;
                    IgFileDelete.Visibility = Visibility.Collapsed;
                    TbTips.Visibility = Visibility.Collapsed;
                    IcImage.Visibility = Visibility.Collapsed;
                    ImageItems.Clear();
                    // The file is already uploaded, so the panel skips the loading state and goes
                    // straight to the success view, with send and attach enabled.
                    SetView("", true, true);
                }
            }
            else if (record.messageType == 2)
            {
                ImageItems.Clear();
                BrFile.Visibility = Visibility.Collapsed;
                IcImage.Visibility = Visibility.Visible;

                // If imageList is null, an empty string is deserialized and gives null. The method
                // then returns with the images cleared and the attach button unchanged.
                List<AiImageBean>? imageLis = JsonConvert.DeserializeObject<List<AiImageBean>>(record.imageList ?? "");
                if (imageLis == null)
                {
                    return;
                }

                string imageDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html");

                foreach (var imagePath in imageLis)
                {
                    // Stored image urls have the form ./AiUpload/name, so they resolve under the
                    // Html folder. Images whose files are gone are skipped without a message.
                    string fullPath = System.IO.Path.Combine(imageDir, imagePath.imageUrl);

                    if (System.IO.File.Exists(fullPath))
                    {
                        BitmapImage bitmap = OftenUtlis.LoadBitmapNoLock(fullPath);

                        // A fresh ticks-based IdTime gives each item its own key, which
                        // Image_MouseLeftButtonDown uses to find it when it is removed.
                        ImageItems.Add(new UploadImageBean(
                             DateTime.Now.Ticks.ToString(),
                             imagePath.imageId,
                             fullPath,
                             bitmap,
                             false,
                             true,
                             false
                        ));
                    }
                }
                SetCzIsEnabled(true);
            }
        }
        /// <summary>
        /// Turns text into a JSON string literal with quotes and escapes, so it can be placed
        /// directly inside a script call. For example, He said "hi" becomes "He said \"hi\"".
        /// </summary>
        private static string JsQuote(string text)
        {
            return System.Text.Json.JsonSerializer.Serialize(text);
        }

        /// <summary>
        /// Marshals the script onto the UI thread and skips it once the window has closed or the
        /// WebView core is not ready. The returned task completes when the dispatched lambda has
        /// been invoked and returned, which is not necessarily when the script has finished.
        /// </summary>
        private Task InvokeJsAsync(string js)
        {
            if (isClosed)
                return Task.CompletedTask;

            return Dispatcher.InvokeAsync(async () =>
            {
                if (WebView?.CoreWebView2 != null)
                    await WebView.ExecuteScriptAsync(js);
            }).Task;
        }

        /// <summary>
        /// May be called from the stream callback. The lock guards only the buffer, and the
        /// jsScheduled flag makes sure a single timer start covers a whole burst of chunks.
        /// </summary>
        private void AppendToWebView(string text)
        {
            lock (jsBuffer)
            {
                jsBuffer.Append(text);
            }

            if (!jsScheduled)
            {
                jsScheduled = true;
                jsTimer?.Start();
            }
        }

        /// <summary>
        /// Timer tick. It takes the whole buffer and empties it under the lock, then clears the
        /// scheduled flag and stops the timer so that the next append starts a new cycle. An empty
        /// buffer sends nothing.
        /// </summary>
        private async void SendAiMessage()
        {
            string text;
            lock (jsBuffer)
            {
                text = jsBuffer.ToString();
                jsBuffer.Clear();
            }
            jsScheduled = false;
            jsTimer?.Stop();
            if (!string.IsNullOrEmpty(text))
            {
                await InvokeJsAsync("receiveMessage(" + JsQuote(text) + ");");
            }
        }

        /// <summary>
        /// Builds {"id":"&lt;id&gt;"} by hand. The id is a long, so no escaping is needed, and the
        /// page receives it as a string.
        /// </summary>
        private async void StopMessage(long id)
        {
            string data = "{\"id\":\"" + id.ToString() + "\"}";
            await InvokeJsAsync("handleReceiveComplete(" + data + ");");
        }

        private async void NotBalance()
        {
            await InvokeJsAsync("balanceInsufficient();");
        }

        private async void SendError(string message)
        {
            await InvokeJsAsync("handleReceiveError(" + JsQuote(message) + ");");
        }

        /// <summary>
        /// Records that the chat window is closed and publishes a main event before base.OnClosed
        /// raises Closed, which in turn runs AiChatWindow_Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            AppStorage.Instance.Put("AiChatState", false);
            SimpleEventBus.Publish(new FentaLia.Model.EventMain()
            {
                IsSend = true,
                MainType = 7
            });
            base.OnClosed(e);
        }

        /// <summary>
        /// Scrolls the input box's own ScrollViewer one line per wheel notch, whatever the notch
        /// size.
        /// </summary>
        private void TbContent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            var scrollViewer = GetScrollViewer(textBox);
            if (scrollViewer == null)
                return;

            if (e.Delta > 0)
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();

            // 告诉外层 ScrollViewer：滚轮事件已经处理，不要再冒泡
            e.Handled = true;
        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found, which
        /// may be the object itself.
        /// </summary>
        private ScrollViewer? GetScrollViewer(DependencyObject obj)
        {
            if (obj is ScrollViewer scrollViewer)
                return scrollViewer;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                var result = GetScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Found once from the TextBox template and cached, because a template search on every
        /// keystroke is not needed.
        /// </summary>
        private ScrollViewer? _tbScrollViewer;
        private void TbContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_tbScrollViewer == null)
            {
                _tbScrollViewer = GetScrollViewer(TbContent);
            }
            // Keeps the caret line in view while text grows.
            _tbScrollViewer?.ScrollToEnd();
        }

        /// <summary>
        /// Stores and displays the user's message, then starts the reply. An attached PDF takes
        /// priority over images, so when both are present only the file is sent. Whichever
        /// attachment is used is cleared here, so the next message starts without one.
        /// </summary>
        private async void UserMessage(string content)
        {
            List<string> fileIds = [];
            int messageType = 0;
            string? fileId = null;
            string? fileName = null;
            string? imageListS = null;
            if (!string.IsNullOrEmpty(uploadFileId))
            {
                messageType = 1;
                fileId = uploadFileId;
                fileName = TbFileName.Text.ToString();
                imageListS = null;
                fileIds.Add(fileId);
                uploadFileId = "";
            }
            else if (ImageItems.Count > 0)
            {
                messageType = 2;
                fileId = null;
                fileName = null;
                List<AiImageBean> listBeans = [];
                foreach (UploadImageBean uploadImageBean in ImageItems)
                {
                    // Only images whose upload succeeded, and so have a FileId, are sent. Images
                    // that are still uploading or that failed are dropped by the Clear below.
                    if (!string.IsNullOrEmpty(uploadImageBean.FileId))
                    {
                        fileIds.Add(uploadImageBean.FileId);

                        if (!string.IsNullOrEmpty(uploadImageBean.ImagePath))
                        {
                            string fileName2 = Path.GetFileName(uploadImageBean.ImagePath);
                            // Saves the path relative to the Html root that the page serves, so
                            // the page and HandleReference can find the copied file later.
                            fileName2 = "./AiUpload/" + fileName2;
                            AiImageBean imageBean = new AiImageBean(uploadImageBean.FileId, fileName2);
                            listBeans.Add(imageBean);
                        }
                    }
                }
                imageListS = JsonConvert.SerializeObject(listBeans, JsonUtil.Settings);
                ImageItems.Clear();
            }
            // Ticks serve as both the numeric id and, through ToString, the string id passed to
            // the page, so they must not collide within one chat.
            long id = DateTime.Now.Ticks;

            if (!string.IsNullOrEmpty(SelectKeyId))
            {
                // The value 1 marks a user message. onComplete stores replies with 2.
                await AiSessionRecordManager.Instance.InsertData(SelectKeyId, id, content, 1, messageType, fileId, fileName, imageListS);
            }
            else
            {
                await AiChatRecordManager.Instance.InsertDataAsync(id, content, 1, messageType, fileId, fileName, imageListS);
            }
            AiChatRecord record = new AiChatRecord(id, id.ToString(), content, 1, messageType, fileId, fileName, imageListS);
            string json = JsonConvert.SerializeObject(record, JsonUtil.Settings);
            await InvokeJsAsync("sendMessage(" + json + ");");
            // 发给AI
            StartAi(content, fileIds);
        }

        private void StartAi(string content, List<string> fileIds)
        {
            // Cancels any stream still running so that two replies do not write into the same
            // buffers.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            contentBuilder.Clear();
            // Input, send, session and attach stay disabled until onComplete or onError enables
            // them again.
            TbContent.IsEnabled = false;
            BtSend.IsEnabled = false;
            BtSession.IsEnabled = false;
            SetCzIsEnabled(false);
            // Session 0 is sent when no server session exists yet. The server's session_id line
            // then sets it, through ParseSseLine.
            long chatId = AppStorage.Instance.Get<long>("AiChatId", 0);
            var form = new
            {
                question = content,
                session_id = chatId,
                file_ids = fileIds
            };

            NetworkManager.StreamAsync(
                url: "api/Ai/StreamChatV2",
                body: form,
                onMessage: msg =>
                {
                    // Chunks go to the page unchanged, including any [DONE] marker. Only the copy
                    // kept for storage has [DONE] removed.
                    string? text = ParseSseLine(msg);
                    if (!string.IsNullOrEmpty(text))
                    {
                        AppendToWebView(text);
                        if (text.Contains("[DONE]"))
                        {
                            text = text.Replace("[DONE]", "");
                        }
                        contentBuilder.Append(text);
                    }
                },
                onComplete: async () =>
                {
                    long id = DateTime.Now.Ticks;
                    // Removes every remaining data: marker from the whole reply before storing it
                    // as a type 2 record.
                    string text = contentBuilder.ToString().Replace("data:", "");
                    if (!string.IsNullOrEmpty(SelectKeyId))
                    {
                        await AiSessionRecordManager.Instance.InsertData(SelectKeyId, id, text, 2, 0, null, null, null);
                    }
                    else
                    {
                        await AiChatRecordManager.Instance.InsertDataAsync(id, text, 2, 0, null, null, null);
                    }
                    contentBuilder.Clear();
                    // Tells the page that the reply with this id has finished.
                    StopMessage(id);
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TbContent.IsEnabled = true;
                        BtSend.IsEnabled = true;
                        BtSession.IsEnabled = true;
                        BtCzOpen.IsEnabled = true;
                    }));
                },
                onError: message =>
                {
                    // Reports the error to the page and enables the controls again. Nothing is
                    // stored, and text already streamed stays only in contentBuilder until the
                    // next StartAi clears it.
                    SendError(message);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TbContent.IsEnabled = true;
                        BtSend.IsEnabled = true;
                        BtSession.IsEnabled = true;
                        BtCzOpen.IsEnabled = true;
                    }));
                },
                 cancellationToken: _cts.Token);
        }

        /// <summary>
        /// Sorts one stream line by its prefix, and the order of the checks matters. A balance line
        /// stops the stream and warns the user. "session_id: 42" stores 42 and returns null. A
        /// server message saying the account logged in elsewhere triggers the unauthorized
        /// handling. "data:Hello" returns "Hello". Any other non-blank line is returned unchanged.
        /// </summary>
        private string? ParseSseLine(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
                return null;

            if (line.StartsWith("balance:", StringComparison.OrdinalIgnoreCase))
            {
                _cts?.Cancel();
                NotBalance();
                Dispatcher.Invoke(() =>
                {
                    TbContent.IsEnabled = true;
                    BtSend.IsEnabled = true;
                    BtSession.IsEnabled = true;
                    OftenUtlis.ShowTips("余额不足");
                });
                return null;
            }
            if (line.StartsWith("session_id:", StringComparison.OrdinalIgnoreCase))
            {
                var value = line.Substring("session_id:".Length).Trim();
                if (long.TryParse(value, out long id))
                {
                    AppStorage.Instance.Put("AiChatId", id);
                }
                return null;
            }
            if (line.Contains("\"message\":\"该账号已在其他设备登录!\""))
            {
                UserUtils.HandleUnauthorized();
                return null;
            }
            if (line.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                return line.Substring("data:".Length);

            return line;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The balance check is made before the content check, so a user without balance gets
            // the top-up tip even for an empty message.
            if (!OftenUtlis.IsCanUse(19))
            {
                OftenUtlis.ShowTips("余额不足，请充值", 1, "充值");
                return;
            }
            string tx = TbContent.Text.ToString();
            // Sending needs text, an uploaded file or at least one image, so an attachment may be
            // sent with an empty message.
            if ((string.IsNullOrEmpty(tx) && string.IsNullOrEmpty(uploadFileId)) && ImageItems.Count == 0)
            {
                OftenUtlis.ShowTips("内容不能为空");
                return;
            }
            TbContent.Text = "";
            PopCz.IsOpen = false;
            BrFile.Visibility = Visibility.Collapsed;
            UserMessage(tx);
        }

        /// <summary>
        /// Drags the window from its chrome. While the session popup is open nothing happens. While
        /// the attach popup is open, a click outside it closes the popup and then drags.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PopSession.IsOpen)
                return;

            if (PopCz.IsOpen)
            {
                if (IsEventFromPopup(e.OriginalSource as DependencyObject))
                    return;

                PopCz.IsOpen = false;
            }

            try
            {
                // DragMove throws when the left button is no longer pressed, so that exception is
                // swallowed.
                this.DragMove();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Walks up the visual parents to see whether the click came from inside the popup's
        /// content, BrPop.
        /// </summary>
        private bool IsEventFromPopup(DependencyObject? source)
        {
            while (source != null)
            {
                if (source == BrPop)
                    return true;

                source = VisualTreeHelper.GetParent(source);
            }

            return false;
        }

        /// <summary>
        /// Places the window 16 px from the bottom-right corner of the work area. For a right edge
        /// at 1920 and a width of 400, Left comes out as 1504.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var workArea = SystemParameters.WorkArea;
            this.Left = workArea.Right - this.ActualWidth - 16;
            this.Top = workArea.Bottom - this.ActualHeight - 16;
        }

        private void PopCz_Opened(object sender, EventArgs e)
        {
            BtCzOpen.Visibility = Visibility.Collapsed;
            BtCzClose.Visibility = Visibility.Visible;
        }

        private void PopCz_Closed(object sender, EventArgs e)
        {
            BtCzOpen.Visibility = Visibility.Visible;
            BtCzClose.Visibility = Visibility.Collapsed;
        }

        private void BtCzOpen_Click(object sender, RoutedEventArgs e)
        {
            PopCz.PlacementTarget = SpCz;
            PopCz.IsOpen = true;
        }

        private void BtCzClose_Click(object sender, RoutedEventArgs e)
        {
            PopCz.IsOpen = false;
        }
        private void SpRecord_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenSelectRecordWindow();
        }
        /// <summary>
        /// Shows the picker modally. A choice raises OnClicked, which exports that record and
        /// attaches it.
        /// </summary>
        private void OpenSelectRecordWindow()
        {
            SelectRecordWindow selectRecordWindow = new SelectRecordWindow();
            selectRecordWindow.OnClicked += new Action<string, int, string>(Record_OnClicked);
            selectRecordWindow.ShowDialog();
        }
        /// <summary>
        /// Exports the picked history record to a PDF named after the record's name, or after its
        /// keyId when the name is empty. It then uploads the PDF as the file attachment.
        /// ExportPdfAsync returns null on failure, a fixed text for an empty record, and a path
        /// otherwise.
        /// </summary>
        private async void Record_OnClicked(string keyId, int type, string name)
        {
            string fileName;
            if (string.IsNullOrEmpty(name))
            {
                fileName = keyId + ".pdf";
            }
            else
            {
                fileName = name + ".pdf";
            }
            string? text = await ExportPdfAsync(keyId, type, fileName);
            if (string.IsNullOrEmpty(text))
            {
                OftenUtlis.ShowTips("上传失败，请稍候再试");
            }
            else if (text.Equals("该记录无内容"))
            {
                OftenUtlis.ShowTips(text);
            }
            else
            {
                UploadFile(fileName, text, true);
            }
        }

        /// <summary>
        /// Writes the history as plain text with \r line ends. Type 18 writes each item's original
        /// text, or its translation when the original is empty, and adds \r\n after every second
        /// written line, so A, B and C give "A\rB\r\r\nC\r". Type 4 writes only originals, and any
        /// other type writes both texts for each item.
        /// </summary>
        private async Task<string?> ExportTextAsync(string keyId, int type, string fileName)
        {
            try
            {
                List<HistoryListBean> list = await Task.Run(() =>
                {
                    return HistoryListManager.Instance.GetData(keyId);
                });

                // Returns a fixed marker text instead of a path. Callers compare against that
                // exact string to tell an empty record from a failure, which is null.
                if (list == null || list.Count == 0)
                    return "该记录无内容";

                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AiUpload");
                FileUtils.CreatFile(dir);
                string filePath = Path.Combine(dir, fileName);
                using (StreamWriter file = new StreamWriter(filePath))
                {
                    if (type == 18)
                    {
                        int lineCount = 0;
                        foreach (var item in list)
                        {
                            if (!string.IsNullOrEmpty(item.OriginalText))
                            {
                                await file.WriteAsync(item.OriginalText + "\r");
                                lineCount++;
                            }
                            else if (!string.IsNullOrEmpty(item.TranslateText))
                            {
                                await file.WriteAsync(item.TranslateText + "\r");
                                lineCount++;
                            }
                            if (lineCount % 2 == 0 && lineCount > 0)
                            {
                                await file.WriteAsync("\r\n");
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in list)
                        {
                            if (type == 4)
                            {
                                await file.WriteAsync("原文：" + item.OriginalText + "\r");
                            }
                            else
                            {
                                await file.WriteAsync($"原文：{item.OriginalText}\r译文：{item.TranslateText}\r");
                            }
                        }
                    }
                }
                return filePath;
            }
            catch
            {
                return null;
            }
        }

        private async Task<string?> ExportPdfAsync(string keyId, int type, string fileName)
        {
            try
            {
                // Reads the history on the calling thread and leaves only the PDF rendering to the
                // thread pool. Any exception gives null.
                List<HistoryListBean> list = HistoryListManager.Instance.GetData(keyId);
                if (list == null || list.Count == 0)
                    return "该记录无内容";

                // Files are written into the AiUpload folder beside the executable, and a file
                // with the same name is replaced.
                string dir = AppDomain.CurrentDomain.BaseDirectory + "AiUpload";
                FileUtils.CreatFile(dir);

                string filePath = Path.Combine(dir, fileName);

                await Task.Run(() =>
                {
                    PdfExportUtil.ExportTranslatePdf(filePath, list);
                });

                return filePath;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the multipart content to a compatible-mode files endpoint with a bearer key. It
        /// returns the id from the JSON reply, or null when the status is not a success or an
        /// exception occurs.
        /// </summary>
        private static async Task<string?> UploadToDashScope(
                MultipartFormDataContent content, string apiKey)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", apiKey);
            try
            {
                HttpResponseMessage response =
                await client.PostAsync("https://dashscope.aliyuncs.com/compatible-mode/v1/files", content);
                string json = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    var result = JsonConvert.DeserializeObject<UploadBean>(json);
                    return result?.id;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Uploads a PDF or an image in two steps: it asks the server for upload parameters keyed
        /// by the file name, then uploads to object storage. On success the returned url becomes
        /// the file id, in uploadFileId for a PDF or in the image item's FileId. Any earlier file
        /// attachment is cleared at the start.
        /// </summary>
        private async void UploadFile(string fileName, string filePath, bool isFile)
        {
            PopCz.IsOpen = false;
            BtSend.IsEnabled = false;
            SetCzIsEnabled(false);
            uploadFileId = "";

            UploadImageBean? imageBean = null;
            if (isFile)
            {
                BrFile.Visibility = Visibility.Visible;
                TbFileName.Text = fileName;
                LoadingFile.Visibility = Visibility.Visible;
                IgFileDelete.Visibility = Visibility.Collapsed;
                TbTips.Visibility = Visibility.Collapsed;
                IcImage.Visibility = Visibility.Collapsed;
                ImageItems.Clear();
                // The loading overlay stays up until SetView hides it in the file branch.
                QualaRio.Control.LoadingOverlay.Show(LoadingFile, "", 20);
            }
            else
            {
                BrFile.Visibility = Visibility.Collapsed;
                IcImage.Visibility = Visibility.Visible;
                BitmapImage bitmap = OftenUtlis.LoadBitmapNoLock(filePath);
                string idTime = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // The image item is added at once, so the local preview shows while the upload
                // runs. Its flags are then changed to the success or error state below.
                imageBean = new UploadImageBean(idTime, "", filePath, bitmap, true, false, false);
                ImageItems.Add(imageBean);
            }

            try
            {
                var result = await NetworkManager.GetAsync<OssBean>(
                    "api/Ai/AddFile", new { key = fileName });
                string endpoint = result.endpoint;
                string accessKeyId = result.accessKeyId;
                string accessKeySecret = result.accessKeySecret;
                string securityToken = result.securityToken;
                string region = result.region;
                string bucketName = result.bucketName;
                string objectName = result.objectName;
                string url = result.url;
                // Every parameter, including the final url, must be present. If any is missing,
                // the upload is not attempted and a failure is reported.
                if (!string.IsNullOrEmpty(endpoint)
                    && !string.IsNullOrEmpty(accessKeyId)
                    && !string.IsNullOrEmpty(region)
                    && !string.IsNullOrEmpty(accessKeySecret)
                    && !string.IsNullOrEmpty(securityToken)
                    && !string.IsNullOrEmpty(bucketName)
                    && !string.IsNullOrEmpty(objectName)
                    && !string.IsNullOrEmpty(url))
                {
                    bool isSuccess = await OssUploader.UploadToOssAsync(endpoint, accessKeyId, accessKeySecret, securityToken, region, bucketName, objectName, filePath);
                    if (isSuccess)
                    {
                        if (isFile)
                        {
                            uploadFileId = url;
                        }
                        else if (imageBean != null)
                        {
                            imageBean.FileId = url;
                            imageBean.IsClose = true;
                            imageBean.IsLoad = false;
                            imageBean.IsError = false;
                        }
                        SetView("", true, isFile);
                    }
                    else
                    {
                        if (!isFile && imageBean != null)
                        {
                            imageBean.IsLoad = false;
                            imageBean.IsError = true;
                            imageBean.IsClose = true;
                        }
                        // Both a failed upload and missing parameters show the same failure tip.
                        SetView("获取参数失败，上传失败", false, isFile);
                    }
                }
                else
                {
                    if (!isFile && imageBean != null)
                    {
                        imageBean.IsLoad = false;
                        imageBean.IsError = true;
                        imageBean.IsClose = true;
                    }
                    SetView("获取参数失败，上传失败", false, isFile);
                }
            }
            catch (QualaRio.Network.ApiException)
            {
                if (!isFile && imageBean != null)
                {
                    imageBean.IsLoad = false;
                    imageBean.IsError = true;
                    imageBean.IsClose = true;
                }
                SetView("网络异常，上传失败", false, isFile);
            }
        }

        /// <summary>
        /// After a file upload, it always hides the loader and shows the delete icon, and shows the
        /// tip only on failure. After an image upload, it enables send and attach only on success.
        /// After a failed image they stay disabled until Image_MouseLeftButtonDown removes the
        /// failed item.
        /// </summary>
        private void SetView(string tips, bool isSuccess, bool isFile)
        {
            if (isFile)
            {
                QualaRio.Control.LoadingOverlay.Hide();
                LoadingFile.Visibility = Visibility.Collapsed;
                IgFileDelete.Visibility = Visibility.Visible;
                if (isSuccess)
                {
                    TbTips.Visibility = Visibility.Collapsed;
                    BtSend.IsEnabled = true;
                    SetCzIsEnabled(true);
                }
                else
                {
                    TbTips.Visibility = Visibility.Visible;
                    TbTips.Text = tips;
                }
            }
            else
            {
                if (isSuccess)
                {
                    BtSend.IsEnabled = true;
                    SetCzIsEnabled(true);
                }
            }
        }

        /// <summary>
        /// Drops the attached PDF and enables sending and attaching again. Nothing is deleted on
        /// the server.
        /// </summary>
        private void IgFileDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            uploadFileId = "";
            BrFile.Visibility = Visibility.Collapsed;
            BtSend.IsEnabled = true;
            SetCzIsEnabled(true);
        }
        private void SpLocal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFile(true);

        }

        /// <summary>
        /// Limits PDFs to 150 MB and images to 20 MB. The limit in bytes is size * 1024 * 1024, so
        /// 150 gives 157,286,400 bytes, which fits in an int.
        /// </summary>
        private async void OpenFile(bool isFile)
        {
            string filter;
            int size;
            if (isFile)
            {
                filter = "PDF Files (*.pdf)|*.pdf";
                size = 150;
            }
            else
            {
                filter = "Image Files (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg";
                size = 20;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = filter,
                FilterIndex = 1,
                Multiselect = false,
                Title = $"选择文件（不超过 {size}MB）",

                CheckFileExists = true,
                CheckPathExists = true,
                ValidateNames = true,

                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            if (openFileDialog.ShowDialog() == true)
            {
                string filePath = openFileDialog.FileName;
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Length > size * 1024 * 1024)
                {
                    OftenUtlis.ShowTips("所选文件大小超过限制");
                    return;
                }
                string fileName = fileInfo.Name;
                // Choosing any new file clears a pending PDF id, so an image pick replaces an
                // attached PDF as well.
                uploadFileId = "";
                if (isFile)
                {
                    UploadFile(fileName, filePath, isFile);
                }
                else
                {
                    // Allows at most five images. The count is checked before the copy, so a sixth
                    // pick is refused before any file work.
                    if (ImageItems.Count == 5)
                    {
                        OftenUtlis.ShowTips("最多只能上传5张图片");
                        return;
                    }
                    // Images are copied into Html\AiUpload, overwriting any file with the same
                    // name, so the page can show them through app.local. PDFs are uploaded from
                    // where they are.
                    string dir = AppDomain.CurrentDomain.BaseDirectory + "Html";
                    dir = Path.Combine(dir, "AiUpload");
                    FileUtils.CreatFile(dir);
                    string imagePath = Path.Combine(dir, fileName);
                    try
                    {
                        await Task.Run(() =>
                        {
                            return fileInfo.CopyTo(imagePath, true);
                        });
                        UploadFile(fileName, imagePath, isFile);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        OftenUtlis.ShowTips("文件权限受限，上传失败");
                    }
                    catch (Exception ex)
                    {
                        // Keeps the low 16 bits of the HResult and matches them against three
                        // codes, each with its own tip. Any other value shows a general file
                        // error.
                        int hresult = ex.HResult & 0xFFFF;
                        if (hresult == 32)
                        {
                            OftenUtlis.ShowTips("文件被占用，上传失败");
                            return;
                        }
                        else if (hresult == 33)
                        {
                            OftenUtlis.ShowTips("文件被锁定，上传失败");
                            return;
                        }
                        else if (hresult == 5)
                        {
                            OftenUtlis.ShowTips("文件权限受限，上传失败");
                            return;
                        }
                        OftenUtlis.ShowTips("文件异常，上传失败");
                    }
                }
            }
        }

        private void SpPhoto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFile(false);
        }

        /// <summary>
        /// The image's Tag holds the item's IdTime. Removing an item that failed and has no FileId
        /// enables send and attach again, because SetView left them disabled after that failure.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            string idTime = img.Tag.ToString();
            if (string.IsNullOrEmpty(idTime))
            {
                return;
            }
            var item = ImageItems.FirstOrDefault(x => x.IdTime == idTime);
            if (item != null)
            {
                ImageItems.Remove(item);
                if (item.IsError && string.IsNullOrEmpty(item.FileId))
                {
                    BtSend.IsEnabled = true;
                    SetCzIsEnabled(true);
                }
            }
        }

        /// <summary>
        /// BtCzOpen's enabled state also gates the directives the page sends through
        /// HandleFileDirective.
        /// </summary>
        private void SetCzIsEnabled(bool isEnabled)
        {
            BtCzOpen.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Opens an example page in the default browser.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            OftenUtlis.OpenWeb("https://m.chathelp.example/AIChatExample.html");
        }

        /// <summary>
        /// Rebuilds the session list every time the popup opens. A renamed session is shown through
        /// a new bean that carries the new name in both name fields.
        /// </summary>
        private async void Button_Click_5(object sender, RoutedEventArgs e)
        {
            var list = await AiSessionManager.Instance.GetData();
            SessionBeans.Clear();
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (string.IsNullOrEmpty(item.ReName))
                    {
                        SessionBeans.Add(item);
                    }
                    else
                    {
                        SessionBeans.Add(new SessionBean(item.KeyId, item.SessionId, item.ReName, item.ReName));
                    }
                }
            }
            if (IsLoadOld && !string.IsNullOrEmpty(SelectKeyId))
            {
                var item = SessionBeans.FirstOrDefault(x => x.KeyId == SelectKeyId);
                if (item != null)
                {
                    // Setting the selection raises SelectionChanged, but the KeyId equals
                    // SelectKeyId, so that handler does nothing.
                    LbSession.SelectedItem = item;
                }
            }
            PopSession.IsOpen = true;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            PopSession.IsOpen = false;
        }

        /// <summary>
        /// Switches sessions only when a different KeyId is picked. When the live chat is shown, it
        /// is first archived as a new session, so the switch does not lose it. A null selection,
        /// from the clear or delete paths, is ignored.
        /// </summary>
        private async void LbSession_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object? value = (sender as ListBox)?.SelectedItem;
            SessionBean? selectBean = value as SessionBean;

            if (selectBean != null && !string.IsNullOrEmpty(selectBean.KeyId))
            {
                if (SelectKeyId != selectBean.KeyId)
                {
                    QualaRio.Control.LoadingOverlay.Show(LoadingGrid, "切换中...", 40);
                    if (string.IsNullOrEmpty(SelectKeyId))
                        await AddSeesionData();
                    await ReLoadRecord(selectBean.KeyId);
                }
            }
        }
        /// <summary>
        /// Clears the live store, since the live chat has either been archived or never existed. It
        /// then restores the session's server id, points SelectKeyId at the session, and sends its
        /// records to the page. It also hides the overlay shown by the caller.
        /// </summary>
        private async Task ReLoadRecord(string keyId)
        {
            await AiChatRecordManager.Instance.DeleteAllAsync();
            var sessionBean = await AiSessionManager.Instance.GetDataByKeyId(keyId);
            if (sessionBean != null && !string.IsNullOrWhiteSpace(sessionBean.SessionId))
            {
                if (long.TryParse(sessionBean.SessionId, out long result))
                {
                    AppStorage.Instance.Put("AiChatId", result);
                }
            }
            SelectKeyId = keyId;
            IsLoadOld = true;

            List<AiChatRecord> value = await AiSessionRecordManager.Instance.GetDataByKeyId(keyId);
            string json = JsonConvert.SerializeObject(value);
            await InvokeJsAsync($"loadRecord({json});");
            QualaRio.Control.LoadingOverlay.Hide();
            PopSession.IsOpen = false;

        }

        /// <summary>
        /// Archives the live chat under a 17-digit timestamp KeyId. The records are copied one by
        /// one into the session store, and then a session row is inserted, titled by the server or
        /// by a prefix plus KeyId. With no live records it only hides the overlay and saves
        /// nothing.
        /// </summary>
        private async Task AddSeesionData()
        {
            string KeyId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string SessionId = AppStorage.Instance.Get<long>("AiChatId", 0).ToString();
            List<AiChatRecord> aiChatRecords = await AiChatRecordManager.Instance.GetDataAsyn();
            if (aiChatRecords == null || aiChatRecords.Count == 0)
            {
                QualaRio.Control.LoadingOverlay.Hide();
                return;
            }
            string? result = await GetTitle(SessionId);
            string AiName = result;
            if (string.IsNullOrEmpty(result))
            {
                AiName = "会话" + KeyId;
            }

            foreach (AiChatRecord item in aiChatRecords)
            {
                await AiSessionRecordManager.Instance.InsertData(KeyId, item.idLong, item.message, item.type, item.messageType, item.fileId, item.fileName, item.imageList);
            }
            await AiSessionManager.Instance.InsertData(KeyId, SessionId, "", AiName);
        }
        /// <summary>
        /// Resets AiChatId to 0 so the next message opens a new server session. It then empties the
        /// live store and clears the page.
        /// </summary>
        private async void ClearData()
        {
            AppStorage.Instance.Put("AiChatId", 0L);
            await AiChatRecordManager.Instance.DeleteAllAsync();
            await InvokeJsAsync($"clearHistory();");
            QualaRio.Control.LoadingOverlay.Hide();
            PopSession.IsOpen = false;
        }

        /// <summary>
        /// Starts a new chat. A saved session is already stored, so it is only detached. The live
        /// chat is first archived through AddSeesionData. In both cases ClearData then empties the
        /// view.
        /// </summary>
        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (LbSession.SelectedItem != null || !string.IsNullOrEmpty(SelectKeyId))
            {
                IsLoadOld = false;
                SelectKeyId = "";
                LbSession.SelectedItem = null;
            }
            else
            {
                QualaRio.Control.LoadingOverlay.Show(LoadingGrid, "新建中...", 40);
                await AddSeesionData();
            }
            ClearData();
        }
        /// <summary>
        /// Asks the server for a title for the session. An API error gives an empty string, which
        /// the caller replaces with a default name.
        /// </summary>
        private async Task<string?> GetTitle(string session_id)
        {
            var form = new
            {
                session_id
            };
            try
            {
                return await NetworkManager.PostAsync<string>("api/Ai/GetTitle", form);
            }
            catch (QualaRio.Network.ApiException)
            {
                return "";
            }
        }

        /// <summary>
        /// The button's Tag holds the session KeyId. The rename is written to the store first, and
        /// then both the display name and the rename field of the list item are set.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var keyId = btn.Tag.ToString();
            if (string.IsNullOrEmpty(keyId))
            {
                return;
            }
            var item = SessionBeans.FirstOrDefault(x => x.KeyId == keyId);
            if (item == null)
            {
                return;
            }
            new QualaRio.WindowXaml.RenameWindow()
            {
                OnRename = async content =>
                {
                    await AiSessionManager.Instance.ModifyReName(keyId, content);
                    item.AiName = content;
                    item.ReName = content;
                }

            }.ShowDialog();
        }

        /// <summary>
        /// After confirmation, deletes the session's records and then its row, and removes it from
        /// the list. Deleting the session currently shown also detaches it and clears the view, the
        /// same way starting a new chat does.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var keyId = btn.Tag.ToString();
            if (string.IsNullOrEmpty(keyId))
            {
                return;
            }
            var item = SessionBeans.FirstOrDefault(x => x.KeyId == keyId);
            if (item == null)
            {
                return;
            }

            new QualaRio.WindowXaml.TipsWindow("请确认是否删除该条会话记录", "确认")
            {
                OnSure = async () =>
                {
                    await AiSessionRecordManager.Instance.DeleteData(keyId);
                    await AiSessionManager.Instance.DeleteData(keyId);
                    SessionBeans.Remove(item);
                    if (SelectKeyId == keyId)
                    {
                        IsLoadOld = false;
                        SelectKeyId = "";
                        LbSession.SelectedItem = null;
                        ClearData();
                    }
                }
            }.ShowDialog();
        }
    }
}
