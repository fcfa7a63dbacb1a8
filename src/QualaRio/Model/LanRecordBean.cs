/*
 * Language pair chosen for a feature: source and target display names and keys, plus the feature
 * name and type. TwoMeetWindow builds one from two stored settings and hands it to
 * LanRecordsManager.
 */
namespace QualaRio.Model
{
    /// <summary>
    /// 功能上次所选的语言
    /// </summary>
    public class LanRecordBean
    {
        public LanRecordBean(string fromName, string fromKey, string toName, string toKey, string name, int type)
        {
            FromName = fromName;
            FromKey = fromKey;
            ToName = toName;
            ToKey = toKey;
            Name = name;
            Type = type;
        }

        public string FromName { get; set; }
        public string FromKey { get; set; }
        public string ToName { get; set; }
        public string ToKey { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
    }
}
