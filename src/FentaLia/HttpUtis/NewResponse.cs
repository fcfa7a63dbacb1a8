namespace FentaLia.HttpUtis
{
    /// <summary>
    /// 流式接口（AI回答）每一行返回的数据 code 0 成功，其它为结束/错误
    /// </summary>
    public class NewResponse<T>
    {
        public int Code { get; set; }

        public string? Msg { get; set; }

        public T? Data { get; set; }
    }
}
