/*
 * Shows the result of an image translation, with the recognised text and the translated text side
 * by side. If isAddHistory is true, the constructor also inserts a history record. Other handlers
 * copy either text to the clipboard, open the original image file or the translated base64 image
 * in a viewer, or save the base64 image as a PNG.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.window;
using FentaLia.Utils;
using QualaRio.Utils;
using System.Windows.Controls;
using FentaLia.Sqlite;

namespace WpfAppTest
{
    /// <summary>
    /// ImageTranslateResultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageTranslateResultWindow : Window
    {

        /// <summary>
        /// The constructor's inputs are kept so that later click handlers can reuse them.
        /// </summary>
        private string filePath;
        private string base64;
        private string originalText;
        private string translateText;

        public ImageTranslateResultWindow(string base64, string originalText, string translateText,string filePath,string lanDesc,bool isAddHistory)
        {
            InitializeComponent();
            this.base64= base64;
            this.originalText = originalText;
            this.translateText = translateText;
            this.filePath = filePath;
            if (isAddHistory)
            {
                // addHistory is async void and not awaited, so the window shows before the insert
                // completes. The record's time is a 14-digit year-month-day-hour-minute-second
                // string with no separators.
                addHistory(lanDesc, originalText, translateText);
            }
            // "\n" is expanded to Environment.NewLine ("\r\n" on Windows) for display; a null
            // originalText or translateText would throw here.
            recognize.Text = this.originalText.Replace("\n", Environment.NewLine);
            translate.Text = this.translateText.Replace("\n", Environment.NewLine);

        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

        private async void addHistory(string desc, string rText, string tText)
        {
            await HistoryImageManager.Instance.InsertData(Contants.Picture, DateTime.Now.ToString("yyyyMMddHHmmss"), desc, filePath, base64, rText, tText);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the displayed text, which carries the expanded line breaks rather than the
            // raw field value.
            ClipboardUtils.TrySetClipboardText(recognize.Text.ToString());
            OftenUtils.ShowToast("复制原文成功");
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            ClipboardUtils.TrySetClipboardText(translate.Text.ToString());
            OftenUtils.ShowToast("复制译文成功");
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The second argument is true when a file path is passed and false when base64 image
            // data is passed.
            new ImageTranslateShowWindow(filePath,true).ShowDialog();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            new ImageTranslateShowWindow(base64,false).ShowDialog();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            FileUtils.SaveBase64ToPngFile(base64);
        }
    }
}
