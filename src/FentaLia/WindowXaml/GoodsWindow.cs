/*
 * Opens the top-up page by publishing an EventMain with IsSend true and MainType 4 on
 * SimpleEventBus. No window is created here.
 */
using FentaLia.Model;
using QualaRio.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 充值：即本版的充值入口（主窗口切到会员页，同 TipsCommonWindow 的“立即充值”）
    /// </summary>
    public static class GoodsWindow
    {
        public static void ShowWindow()
        {
            SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 4 });
        }
    }
}
