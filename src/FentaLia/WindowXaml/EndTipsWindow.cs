/*
 * Shows one topmost prompt at a time. ShowInstance closes any open prompt before opening a new
 * one, and the Closed handler clears _instance only while it still points at this window. Clicking
 * the Border around the confirm text runs onSure. ShowLoading then shows 结束中... and disables the
 * window until HideLoading closes it.
 */
using System.Windows.Controls;
using WpfAppTest.dialog;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 同传结束/余额不足的提示（TipsCommonWindow 的样子）：确定后执行 onSure；type 1 时按钮为“去充值”；右上角 × 即取消/关闭
    /// </summary>
    public class EndTipsWindow : TipsCommonWindow
    {
        public static EndTipsWindow? _instance;

        private EndTipsWindow(bool isCancel, string tips, int type, Action onSure)
            : base(0, "提示", tips, type == 1 ? "去充值" : "确定", "", false)
        {
            Topmost = true;
            ((Border)btDesc.Parent).MouseLeftButtonDown += (s, e) => onSure();
            Closed += (s, e) => { if (_instance == this) _instance = null; };
        }

        public static void ShowInstance(bool isCancel, string tips, int type, Action onSure)
        {
            _instance?.Close();
            _instance = new EndTipsWindow(isCancel, tips, type, onSure);
            _instance.Show();
        }

        public void ShowLoading()
        {
            btDesc.Text = "结束中...";
            IsEnabled = false;
        }

        public void HideLoading()
        {
            Close();
        }
    }
}
