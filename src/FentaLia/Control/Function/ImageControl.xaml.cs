/*
 * Lets the user pick a local image, choose source and target languages, and upload the image to a
 * translation endpoint. The language fields start from defaults, can be replaced by a saved
 * record, and then follow the combo box selections. OpenFile stores the chosen path in filePath,
 * and UpdateFile reads it, so nothing is sent until an image has been accepted. When the response
 * carries data, the original image is copied into an Image folder under the application directory.
 */
using Microsoft.Win32;
using FentaLia.Model;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using QualaRio.Model;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// ImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageControl : UserControl
    {
        /// <summary>
        /// These are the defaults when no saved record exists, and the keys are what the upload URL
        /// sends.
        /// </summary>
        string fromName = "自动检测", fromKey = "auto", toName = "中文", toKey = "zh";
        /// <summary>
        /// Only OpenFile sets this, after the size check, and UpdateFile refuses to run while it is
        /// still null or empty.
        /// </summary>
        string filePath;
        public ImageControl()
        {
            InitializeComponent();
            InitView();
        }

        private void InitView()
        {
            CbFrom.ItemsSource = DataUtils.GetBaiduList(true);
            CbFrom.SelectedValuePath = "Value";
            CbFrom.DisplayMemberPath = "Name";
            CbTo.ItemsSource = DataUtils.GetBaiduList(false);
            CbTo.SelectedValuePath = "Value";
            CbTo.DisplayMemberPath = "Name";

            // A non-null record replaces all four defaults before the boxes are selected by key.
            var lrb = UserUtils.GetLanRecord(5);
            if (lrb != null)
            {
                fromName = lrb.FromName;
                fromKey = lrb.FromKey;
                toName = lrb.ToName;
                toKey = lrb.ToKey;
            }
            // Selecting by key can raise the SelectionChanged handlers, which then re-read name
            // and key from the matched item.
            CbFrom.SelectedValue = fromKey;
            CbTo.SelectedValue = toKey;
        }

        private void CbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check keeps the previous name and key when nothing is selected, for example
            // when a key matches no item.
            var tmp = (CheckBoxItem)CbFrom.SelectedItem;
            if (tmp != null)
            {
                fromName = tmp.Name;
                fromKey = tmp.Value;
            }
        }

        private void CbTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tmp = (CheckBoxItem)CbTo.SelectedItem;
            if (tmp != null)
            {
                toName = tmp.Name;
                toKey = tmp.Value;
            }
        }

        private void OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.jpg; *.jpeg; *.png) | *.jpg; *.jpeg; *.png";
            openFileDialog.Title = "选择图片文件";
            if (openFileDialog.ShowDialog() == true)
            {
                string selectedPath = openFileDialog.FileName;
                // 检查文件大小是否超过5MB
                FileInfo fileInfo = new FileInfo(selectedPath);
                // The limit is 5 * 1024 * 1024 = 5,242,880 bytes, and a larger file leaves the
                // earlier path and preview unchanged.
                if (fileInfo.Length <= 5 * 1024 * 1024)
                {
                    filePath = selectedPath;
                    // 加载并显示图片
                    BitmapImage bitmap = new BitmapImage(new Uri(filePath));

                    // 将图片资源绑定到 Image 控件
                    IgImage.Source = bitmap;
                }
                else
                {
                    OftenUtlis.ShowTips("所选文件大小超过5MB限制", 0, "");
                }
            }

        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            OpenFile();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            UpdateFile();
        }

        private async void UpdateFile()
        {
            // The checks run before the overlay is shown, so these early returns never leave it
            // visible.
            if (string.IsNullOrEmpty(filePath))
            {
                OftenUtlis.ShowTips("请先上传图片再翻译", 0, "");
                return;
            }
            if (!OftenUtlis.IsCanUse(5))
            {
                OftenUtlis.ShowTips("余额不足，请充值", 1,"充值");
                return;
            }
            QualaRio.Control.LoadingOverlay.Show(LoadingGrid, "翻译中...", 40);
            // fromKey and toKey hold the selection at click time.
            string url = $"api/Translation/BaiduTanslation?from={fromKey}&to={toKey}&paste=1&type=5";
            try
            {
                ScreenTranslateBean response = await QualaRio.Network.NetworkManager.UploadFileAsync<ScreenTranslateBean>(url, filePath, "file", null);
                // The overlay is hidden before the result is inspected, and the ApiException
                // branch hides it on its own.
                QualaRio.Control.LoadingOverlay.Hide();
                if (response != null)
                {
                    if (response.Data != null)
                    {
                        string name = new FileInfo(filePath).Name;
                        string imageDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Image");
                        // The copy keeps only the file name, so an image with the same name
                        // replaces the earlier copy because overwrite is true.
                        string outputPath = System.IO.Path.Combine(imageDir, name);
                        try
                        {
                            Directory.CreateDirectory(imageDir);
                            // 使用 File.Copy 方法复制文件
                            File.Copy(filePath, outputPath, true);
                        }
                        catch (Exception ex)
                        {
                            // A failure to create the folder or copy the file is shown as a tip
                            // instead of being thrown.
                            OftenUtlis.ShowTips(ex.Message, 0, "");
                        }
                    }
                }

            }
            catch (QualaRio.Network.ApiException ex)
            {
                QualaRio.Control.LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message, 0, "");
            }
        }
    }
}
