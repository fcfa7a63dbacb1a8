/*
 * Opens the headset translation window after copying the feature's saved languages into the record
 * that window reads.
 */
using FentaLia.Sqlite;
using QualaRio.Utils;
using SOLVODEX_MEET.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 耳机/直播翻译窗口：即本版的耳机翻译窗口 HeadsetWindow
    /// </summary>
    public class SpeakWindow : FentaLia.window.HeadsetWindow
    {
        /// <summary>
        /// HandOverLan runs while the argument is evaluated, so the record is written before the
        /// base HeadsetWindow constructor runs.
        /// </summary>
        public SpeakWindow(int functionType) : this(HandOverLan(functionType))
        {
        }

        private SpeakWindow(bool handedOver)
        {
        }

        /// <summary>
        /// 功能页所选的语言存在 AppStorage，耳机翻译窗口读本版的语言记录：打开前先交过去
        /// </summary>
        private static bool HandOverLan(int functionType)
        {
            var lan = UserUtils.GetLanRecord(functionType);
            if (lan == null)
            {
                return false;
            }
            string fontSize = AppStorage.Instance.Get("FontSize", 16).ToString();
            // Wait blocks until the write has finished. The font size comes from AppStorage, or 16
            // when it is unset.
            Task.Run(() => LanRecordsManager.Instance.UpdateData(lan.FromName, lan.FromKey, lan.ToName, lan.ToKey, fontSize, lan.Name, WpfAppTest.Config.HeadsetType)).Wait();
            return true;
        }
    }
}
