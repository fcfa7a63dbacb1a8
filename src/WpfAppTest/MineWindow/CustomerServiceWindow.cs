namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// 联系客服：即 ReceiveWindow（显示设置 QyWx 中的企业微信二维码）
    /// </summary>
    public class CustomerServiceWindow : WpfAppTest.study.ReceiveWindow
    {
    }
}
