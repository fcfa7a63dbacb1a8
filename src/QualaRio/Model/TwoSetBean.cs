namespace FentaLia.Model
{
    /// <summary>
    /// 双语会议一方的设置（发言人、语言、字号、显示方式、原文/译文颜色）
    /// </summary>
    public class TwoSetBean
    {
        public TwoSetBean(string presenter, string fromName, string fromKey, string toName, string toKey, string name, int type,
            int fontType, int showType, int oColorType, int tColorType)
        {
            Presenter = presenter;
            FromName = fromName;
            FromKey = fromKey;
            ToName = toName;
            ToKey = toKey;
            Name = name;
            Type = type;
            FontType = fontType;
            ShowType = showType;
            OColorType = oColorType;
            TColorType = tColorType;
        }

        public string Presenter { get; set; }
        public string FromName { get; set; }
        public string FromKey { get; set; }
        public string ToName { get; set; }
        public string ToKey { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int FontType { get; set; }
        public int ShowType { get; set; }
        public int OColorType { get; set; }
        public int TColorType { get; set; }
    }
}
