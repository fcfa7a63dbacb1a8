namespace FentaLia.Model
{
    /// <summary>
    /// 设置事件：SetType 0 声音来源，1 背景，2 字幕/字体
    /// </summary>
    public class EventSet
    {
        public bool IsSend { get; set; }
        public int SetType { get; set; }
    }
}
