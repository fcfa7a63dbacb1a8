/*
 * Opens the bilingual interpreting window after writing a language pair into the record stored
 * under Contants.Super and Config.SuperType. DoubleWindow takes the pair saved for feature 18.
 * TwoMeetWindow builds the pair from the stored TwoMineSet and TwoOtherSet settings.
 */
using FentaLia.Model;
using FentaLia.Sqlite;
using Newtonsoft.Json;
using QualaRio.Model;
using QualaRio.Utils;
using SOLVODEX_MEET.Utils;
using WpfAppTest;
using WpfAppTest.Contant;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 双语同传窗口：即本版的 DoubleWindow；打开前把本页所选的语言交给它读的语言记录
    /// </summary>
    public class DoubleWindow : FentaLia.window.DoubleWindow
    {
        /// <summary>
        /// The hand-over runs as the constructor argument, so it finishes before the base window's
        /// constructor starts.
        /// </summary>
        public DoubleWindow() : this(HandOverLan(UserUtils.GetLanRecord(18)))
        {
        }

        protected DoubleWindow(bool handedOver)
        {
        }

        protected static bool HandOverLan(LanRecordBean? lan)
        {
            if (lan == null)
            {
                return false;
            }
            // Blocks until the record is written. An empty font size is stored.
            Task.Run(() => LanRecordsManager.Instance.UpdateData(lan.FromName, lan.FromKey, lan.ToName, lan.ToKey, "", Contants.Super, Config.SuperType)).Wait();
            return true;
        }
    }

    /// <summary>
    /// 双语会议窗口：同一个双语同传窗口，我方语言 <=> 对方语言
    /// </summary>
    public class TwoMeetWindow : DoubleWindow
    {
        public TwoMeetWindow() : base(HandOverLan(GetMeetLan()))
        {
        }

        private static LanRecordBean? GetMeetLan()
        {
            var mine = JsonConvert.DeserializeObject<TwoSetBean>(AppStorage.Instance.Get("TwoMineSet", ""));
            var other = JsonConvert.DeserializeObject<TwoSetBean>(AppStorage.Instance.Get("TwoOtherSet", ""));
            // My side's FromName and FromKey become the source, and the other side's become the
            // target. If either setting deserialises to null, nothing is handed over.
            return mine == null || other == null ? null : new LanRecordBean(mine.FromName, mine.FromKey, other.FromName, other.FromKey, mine.Name, mine.Type);
        }
    }
}
