namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 耳机/直播翻译窗口：即本版的耳机翻译窗口 HeadsetWindow
    /// </summary>
    public class SpeakWindow : FentaLia.window.HeadsetWindow
    {
        public SpeakWindow(int functionType)
        {
        }
    }
}
