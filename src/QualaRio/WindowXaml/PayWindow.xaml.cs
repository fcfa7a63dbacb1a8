/*
 * Shows a payment QR code for an order. The constructor picks the backend endpoint from buyType,
 * sets the instruction text and starts an async request for orderNo's payment string. The returned
 * string is encoded as a QR image, with the app logo embedded on the GetWeChatNativePay path and
 * through OftenUtlis.CreateQRCode on the GetAliPayUrl path. A loading overlay covers LoadingGrid
 * during the request and is hidden on success, on an empty result and on ApiException. QRCoder
 * bitmaps become frozen WPF BitmapImages by way of a PNG memory stream.
 */
using QRCoder;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QualaRio.Control;
using QualaRio.Network;
using QualaRio.Utils;
using static QRCoder.QRCodeGenerator;

namespace QualaRio.WindowXaml
{
    /// <summary>
    /// PayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayWindow : Window
    {
        /// <summary>
        /// buyType 1 selects GetWeChatNativePay, and every other value falls to GetAliPayUrl. Both
        /// async void calls return at their first await, so the constructor finishes before the
        /// code arrives.
        /// </summary>
        public PayWindow(string orderNo, int buyType)
        {
            InitializeComponent();
            if (buyType == 1)
            {
                TbDesc.Text = "请打开微信扫码支付";
                WechatCode(orderNo);
            }
            else
            {
                TbDesc.Text = "请打开支付宝扫码支付";
                AliCode(orderNo);
            }
        }

        /// <summary>
        /// Only ApiException is caught; the overlay is hidden on both the success path and the
        /// caught-error path.
        /// </summary>
        private async void WechatCode(string orderNo)
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                // orderNo goes in an anonymous object as a named parameter. Because the await
                // started on the UI thread, the code after it can set IgCode directly.
                var result = await NetworkManager.GetAsync<string>("api/Payment/GetWeChatNativePay", new { orderNo });
                LoadingOverlay.Hide();
                if (!string.IsNullOrEmpty(result))
                {
                    // The logo is loaded from the Image folder beside the executable.
                    string logoPath = AppDomain.CurrentDomain.BaseDirectory + "/Image/icon_logo.png";
                    BitmapImage code = GenerateWithLogo(result, logoPath);
                    IgCode.Source = code;
                }
                else
                {
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试", 0, "");
                }
            }
            catch (ApiException e)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(e.Message, 0, "");
            }
        }

        private async void AliCode(string orderNo)
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                var result = await NetworkManager.GetAsync<string>("api/Payment/GetAliPayUrl", new { orderNo });
                LoadingOverlay.Hide();
                if (!string.IsNullOrEmpty(result))
                {
                    // This path uses the shared helper and embeds no logo.
                    BitmapImage code = OftenUtlis.CreateQRCode(result);
                    IgCode.Source = code;
                }
                else
                {
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试", 0, "");
                }
            }
            catch (ApiException e)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(e.Message, 0, "");
            }
        }

        /// <summary>
        /// ECC level Q lets a code be read with about a quarter of its codewords damaged, and
        /// pixelsPerModule is the edge length in pixels of each module.
        /// </summary>
        public static BitmapImage GenerateQRCode(string text, int pixelsPerModule = 20)
        {
            var qrGenerator = new QRCodeGenerator();
            var qrCodeData = qrGenerator.CreateQrCode(text, ECCLevel.Q); // 较高容错率
            var qrCode = new QRCode(qrCodeData);
            Bitmap qrCodeImage = qrCode.GetGraphic(pixelsPerModule);
            return ConvertToBitmapImage(qrCodeImage);
        }

        public static BitmapImage GenerateWithLogo(string content, string logoPath, int pixelsPerModule = 20)
        {
            var qrGenerator = new QRCodeGenerator();
            var qrData = qrGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q); // 较高容错率
            var qrCode = new QRCode(qrData);

            // The using disposes the logo only after GetGraphic has drawn it into the new bitmap,
            // which is why the return sits inside the block.
            using (Bitmap logoBitmap = new Bitmap(logoPath))
            {
                // 25 sets the logo's size as a percent of the image, and the Q-level error
                // correction chosen above leaves room for the area the logo hides.
                Bitmap qrCodeImage = qrCode.GetGraphic(
                    pixelsPerModule,             // 每个方块的像素数
                    System.Drawing.Color.Black,  // 二维码颜色
                    System.Drawing.Color.White,  // 背景颜色
                    logoBitmap,                  // Logo 图片
                    25,                           // Logo 大小占比
                    iconBorderWidth: 1,           // Logo 边框宽度
                    drawQuietZones: true          // 是否绘制安静区
                );
                return ConvertToBitmapImage(qrCodeImage);
            }
        }

        /// <summary>
        /// 将 Bitmap 转换为 WPF 的 BitmapImage
        /// </summary>
        private static BitmapImage ConvertToBitmapImage(Bitmap bitmap)
        {
            // CacheOption OnLoad makes EndInit decode the whole stream at once, so the image
            // survives the MemoryStream being disposed when the using ends. Freeze then lets other
            // threads use it.
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end of the stream; without this rewind the
                // decoder would read nothing.
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is no longer pressed; the
        /// empty catch drops that so a drag on the border does not end the app.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch
            {

            }
        }
    }
}
