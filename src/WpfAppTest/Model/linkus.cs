namespace WpfAppTest.Model
{
    /// <summary>
    /// 联系方式（ChatType 1邮箱 3微信 4企业微信）
    /// </summary>
    public class LinkUs
    {
        public int ChatType { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
    }
}
