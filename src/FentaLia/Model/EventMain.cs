namespace FentaLia.Model
{
    /// <summary>
    /// 主窗口事件：MainType 0 退出登录视图，1 注销，2/4 切换页面
    /// </summary>
    public class EventMain
    {
        public bool IsSend { get; set; }
        public int MainType { get; set; }
    }
}
