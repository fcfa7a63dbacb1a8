/*
 * Loads the first page of recharge records, rewrites each record's creation time from China
 * Standard Time into the machine's local time zone, and binds the list. gdNoData is shown for an
 * empty list or for a failed or null response, and hidden otherwise.
 */
using FentaLia.SqliteBean;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using static WpfAppTest.Model.RechargeRecordBean;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// RechargeRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeRecordWindow : Window
    {
        public RechargeRecordWindow()
        {
            InitializeComponent();
            InitData();
        }

        private async void InitData()
        {
            // Only page 1 with a page size of 20 is requested here.
            var dicPara = new Dictionary<string, string> { { "pageIndex", "1" }, { "pageSize", "20" } };
            var rechargeRecord = await HttpUtils.BaseGetAsync<RechargeRecordBean>(HttpUrl.GetRechargeRecord, dicPara, true);
            if (rechargeRecord != null)
            {
                if (rechargeRecord.IsSucceed)
                {
                    setData(rechargeRecord.Result.Items);
                    if (rechargeRecord.Result.Items.Count > 0)
                    {
                        gdNoData.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        gdNoData.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    OftenUtils.ShowToast(rechargeRecord.Message);
                    gdNoData.Visibility = Visibility.Visible;
                }
            }
            else
            {
                OftenUtils.ShowToast("网络请求失败，请稍后重试");
                gdNoData.Visibility = Visibility.Visible;
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Converts the times in place on the items before binding, so the model objects themselves
        /// hold the converted strings afterwards.
        /// </summary>
        private void setData(List<Item> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var itemRe = items[i];
                itemRe.CreateTime = ConvertTime(itemRe.CreateTime);
            }
            listView.ItemsSource = items;
        }

        /// <summary>
        /// Expects exactly yyyy-MM-dd HH:mm:ss, and ParseExact throws on any other shape. The
        /// parsed value is read as China Standard Time, moved to UTC, then to local time: 12:00:00
        /// becomes 04:00:00 UTC and 05:00:00 on a machine at UTC+1. On a machine set to China
        /// Standard Time the string comes back unchanged.
        /// </summary>
        private string ConvertTime(string time)
        {
            DateTime dateTime = DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // 获取中国标准时区的TimeZoneInfo对象
            TimeZoneInfo chinaTimeZone = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");

            // 将UTC+8的时间转换为UTC时间
            DateTime utcDateTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, chinaTimeZone);

            // 获取系统本地时区
            TimeZoneInfo localTimeZone = TimeZoneInfo.Local;

            // 将UTC时间转换为当前系统时区的时间
            DateTime localDateTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, localTimeZone);

            return localDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
