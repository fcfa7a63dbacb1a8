/*
 * Holds a student code, a point balance and a child count.
 */
namespace WpfAppTest.Model
{
    /// <summary>
    /// 学霸卡信息
    /// </summary>
    public class StudyInfo
    {
        public string StudentCode { get; set; }
        public double Point { get; set; }
        public int ChildCount { get; set; }
    }
}
