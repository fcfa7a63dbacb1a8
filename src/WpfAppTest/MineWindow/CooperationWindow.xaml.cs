/*
 * Shows contact entries from a system configuration lookup. The constructor fires getData without
 * awaiting it. getData requests the COOPERATION code for the given type, turns each returned entry
 * into a Business row with an optional image, and binds the rows to the list; if the request
 * fails, it shows a toast instead.
 */
using System.Windows;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// CooperationWindow.xaml 的交互逻辑：商务合作的联系方式（系统配置 COOPERATION）
    /// </summary>
    public partial class CooperationWindow : Window
    {
        public CooperationWindow(string type)
        {
            InitializeComponent();
            getData(type);
        }

        private async void getData(string type)
        {
            var dic = new Dictionary<string, string> { { "code", "COOPERATION" }, { "type", type } };
            var baseResp = await HttpUtils.BaseGetAsync<List<ContactBean>>(HttpUrl.GetByCode, dic, true);
            if (baseResp != null && baseResp.IsSucceed)
            {
                var list = new List<ContactBean.Business>();
                // A null Result gives an empty list rather than an error.
                foreach (var item in baseResp.Result ?? new List<ContactBean>())
                {
                    // Entries with no ImageUrl get a null image, so no image load is attempted for
                    // them.
                    list.Add(new ContactBean.Business(string.IsNullOrEmpty(item.ImageUrl) ? null : OftenUtils.GetImgBitmap(item.ImageUrl), item.Title, item.Value));
                }
                listView.ItemsSource = list;
            }
            else
            {
                OftenUtils.ShowToast(baseResp != null ? baseResp.Message : "网络请求失败，请稍后重试");
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
