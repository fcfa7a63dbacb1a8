namespace FentaLia.Model
{
    /// <summary>
    /// AI回答接口返回的一段内容，"@@" 为原文/译文、段落的分隔
    /// </summary>
    public class AiAnswer
    {
        public string? Content { get; set; }
    }
}
