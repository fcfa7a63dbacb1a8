using FentaLia.Common;
using FentaLia.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using WpfAppTest.Model;

namespace WpfAppTest.window
{
    /// <summary>
    /// GuidedRechargeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GuidedRechargeWindow : Window
    {
        private ObservableCollection<GuidedBean> GuidedBeans = new ObservableCollection<GuidedBean>();
        public GuidedRechargeWindow()
        {
            InitializeComponent();
            // Today's date is stored as eight digits in yyyyMMdd form, together with the IS_SHOW
            // flag, each time the window is built.
            string strThisDay = DateTime.Now.ToString("yyyyMMdd");
            SettingTagUtils.UpdateAppConfig(Config.NOW_TIME, strThisDay);
            SettingTagUtils.UpdateAppConfig(Config.IS_SHOW, Config.IsTrue);
            // Binding comes before InitData, so each Add reaches the list through collection
            // change notifications.
            list.ItemsSource = GuidedBeans;
            InitData();
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Publishes the main-window event with MainType 4 before closing, so the event is sent
            // even though this window goes away.
            SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 4 });
            this.Close();
        }

        private void InitData()
        {
            // Avatar images load from the image folder under the application base directory, one
            // file per entry.
            GuidedBeans.Add(new GuidedBean("用户A", "到账非常快，翻译的也很准确，拯救留学生雨水火之中！！！！", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head1.png"))));
            GuidedBeans.Add(new GuidedBean("用户B", "已经回购很多次了，用来面试和会议真的很好用！", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head2.png"))));
            GuidedBeans.Add(new GuidedBean("用户C", "客服很耐心，软件操作也很简单，线下课翻译的也很准确，不错", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head3.png"))));
            GuidedBeans.Add(new GuidedBean("用户D", "讲课的老师有印度口音也可以识别的很准确，爱了爱了", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head4.png"))));
            GuidedBeans.Add(new GuidedBean("用户E", "用了一下，对留学生党来说太方便了，真的能无延迟翻译网课和线下课，nice", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head5.png"))));
            GuidedBeans.Add(new GuidedBean("用户F", "同学推荐的，套餐价格对学生的真的很划算，已经是多次回购了，而且软件客服也很有耐心", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head6.png"))));
            GuidedBeans.Add(new GuidedBean("用户G", "全靠它解决了全英授课的痛苦，专业名词和不等人语速我真的会自闭，这个软件真的是我救星，真心值得推荐。", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head7.png"))));
            GuidedBeans.Add(new GuidedBean("用户H", "跟客户视频会议用的，翻译的比较准确，而且还会自动保存记录，省了我很多事情，很不错", new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_head8.png"))));
        }

    }
}
