/*
 * Shows the postage list. It prefers a copy cached as JSON in the app settings under
 * Config.PostageJson and fetches from HttpUrl.GetPostage only when that cache is empty or
 * deserializes to null. A fetched non-empty list is written back to the cache, so later openings
 * skip the request.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// PostageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PostageWindow : Window
    {
        public PostageWindow()
        {
            InitializeComponent();
            GetPostage();
        }

        private void GetPostage()
        {
            string strPostage = SettingTagUtils.GetKeyValue(Config.PostageJson);
            if (strPostage != null && strPostage != "")
            {
                var postageObj = JsonConvert.DeserializeObject<List<PostageBean>>(strPostage);
                // A cached value that is the JSON literal null deserializes to null and falls
                // through to a fresh request.
                if (postageObj != null)
                {
                    listView.ItemsSource = postageObj;
                }
                else
                {
                    getHttpData();
                }
            }
            else
            {
                getHttpData();
            }
        }

        private async void getHttpData()
        {
            var postageObj = await HttpUtils.BaseGetAsync<List<PostageBean>>(HttpUrl.GetPostage, null, true);
            if (postageObj != null && postageObj.IsSucceed && postageObj.Result != null)
            {
                List<PostageBean> postageList = postageObj.Result;
                // An empty list is still bound but is not cached, so the next opening asks the
                // server again.
                if (postageList != null && postageList.Count > 0)
                {
                    string strPostage = JsonUtils.ObjectToJson(postageList);
                    SettingTagUtils.UpdateAppConfig(Config.PostageJson, strPostage);
                }
                listView.ItemsSource = postageList;
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
