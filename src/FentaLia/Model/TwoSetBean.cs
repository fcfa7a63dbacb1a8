using QualaRio.Model;

namespace FentaLia.Model
{
    /// <summary>
    /// 双语会议一方的设置（发言人、语言、字号、显示方式、原文/译文颜色）：语言部分同 LanRecordBean
    /// </summary>
    public class TwoSetBean : LanRecordBean
    {
        public TwoSetBean(string presenter, string fromName, string fromKey, string toName, string toKey, string name, int type,
            int fontType, int showType, int oColorType, int tColorType) : base(fromName, fromKey, toName, toKey, name, type)
        {
            Presenter = presenter;
            FontType = fontType;
            ShowType = showType;
            OColorType = oColorType;
            TColorType = tColorType;
        }

        public string Presenter { get; set; }
        public int FontType { get; set; }
        public int ShowType { get; set; }
        public int OColorType { get; set; }
        public int TColorType { get; set; }
    }
}
