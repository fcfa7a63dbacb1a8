/*
 * Lists saved image-translation history records. Records are read off the UI thread and copied
 * into a bound collection, with each stored base64 translated image decoded into a BitmapImage.
 * Clicking an item re-reads the record by id and opens ImageTranslateResultWindow with
 * isAddHistory false, so viewing does not insert another record. Deleting awaits the removal and
 * then reloads the whole list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using WpfAppTest.Common;

namespace WpfAppTest
{
    /// <summary>
    /// HistoryImageTranslateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryImageTranslateWindow : Window
    {
        /// <summary>
        /// Bound once as the list's ItemsSource, so InitData only mutates it and never replaces it.
        /// </summary>
        private readonly ObservableCollection<HistoryImageBean> HistoryBeans = new ObservableCollection<HistoryImageBean>();
        public HistoryImageTranslateWindow()
        {
            InitializeComponent();
            listView.ItemsSource = HistoryBeans;
            // InitData is async void, so the constructor returns and the window shows before any
            // records arrive.
            InitData();

        }

        private async void InitData()
        {
            List<HistoryImageBean> historyImageBeans = null;
            // After the await, execution resumes on the WPF dispatcher thread, so the collection
            // is modified on the UI thread.
            await Task.Run(() =>
            {
                historyImageBeans = HistoryImageManager.Instance.GetData();
            });
            // Clearing first makes a reload after a delete replace the list rather than append to
            // it.
            HistoryBeans.Clear();
            if (historyImageBeans != null && historyImageBeans.Count > 0)
            {
                foreach (HistoryImageBean item in historyImageBeans)
                {
                    // The decoded image is passed in place of the stored base64 text, so each list
                    // item carries a ready-made bitmap.
                    HistoryBeans.Add(new HistoryImageBean(item.Id, item.Name, item.Time, item.LanDesc, item.OriginalImgPath, Base64ToImage(item.TranslateImgBase), item.OriginalText, item.TranslateText));
                }
            }
        }
        private BitmapImage Base64ToImage(string base64)
        {
            BitmapImage bitmap = new BitmapImage();
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole stream during EndInit, which lets the using block dispose
                // the MemoryStream while the bitmap stays usable.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = memoryStream;
                bitmap.EndInit();
            }
            return bitmap;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not actually pressed; that exception is
                // ignored here.
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                var id = border.DataContext;
                HistoryImageBean historyImageBean = null;
                await Task.Run(() =>
                {
                    // The border's DataContext is unboxed as an int record id, so any other
                    // DataContext type throws InvalidCastException.
                    historyImageBean = HistoryImageManager.Instance.GetDataById((int)id);
                });
                if (historyImageBean != null)
                {
                    // ShowDialog blocks until the result window closes; false stops that window
                    // from re-inserting this record.
                    new ImageTranslateResultWindow(historyImageBean.TranslateImgBase, historyImageBean.OriginalText, historyImageBean.TranslateText, historyImageBean.OriginalImgPath, historyImageBean.LanDesc, false).ShowDialog();
                }
            }
        }

        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                var id = border.DataContext;
                // The delete is awaited before reloading, so the reload does not see the removed
                // row; InitData itself is not awaited, so the toast can appear before the list
                // refreshes.
                await HistoryImageManager.Instance.DeleteData((int)id);
                InitData();
                OftenUtils.ShowToast("删除成功");
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
