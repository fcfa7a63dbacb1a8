/*
 * Lists the user's consumption records. The constructor starts InitData without awaiting it.
 * InitData fetches page 1 with 20 records, binds the items to the list, and shows the empty
 * placeholder when nothing comes back or the request fails.
 */
using System.Windows;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// ConsumptionDetailsWindow.xaml 的交互逻辑：消费明细（ConsumeRecord 分页）
    /// </summary>
    public partial class ConsumptionDetailsWindow : Window
    {
        public ConsumptionDetailsWindow()
        {
            InitializeComponent();
            InitData();
        }

        private async void InitData()
        {
            // Only the first page is loaded; later records are never requested.
            var dicPara = new Dictionary<string, string> { { "pageIndex", "1" }, { "pageSize", "20" } };
            var consumeRecord = await HttpUtils.BaseGetAsync<ConsumeRecord>(HttpUrl.GetConsumeRecord, dicPara, true);
            if (consumeRecord != null && consumeRecord.IsSucceed)
            {
                // A null Result or Items becomes an empty list, so the count check below still
                // works.
                var items = consumeRecord.Result?.Items ?? new List<Items>();
                listView.ItemsSource = items;
                gdNoData.Visibility = items.Count > 0 ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                // A null response means the request failed outright, so a generic network message
                // is shown instead of the server's.
                OftenUtils.ShowToast(consumeRecord != null ? consumeRecord.Message : "网络请求失败，请稍后重试");
                gdNoData.Visibility = Visibility.Visible;
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
