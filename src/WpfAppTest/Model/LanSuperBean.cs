/*
 * A language entry with a display name and two value strings, read from JSON.
 */
namespace WpfAppTest.Model
{
    /// <summary>
    /// 语言（Json/SuperFrom.json、SuperTo.json）
    /// </summary>
    public class LanSuperBean
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ChangeValue { get; set; }
    }
}
