namespace QualaRio.Network
{
    /// <summary>
    /// 即 FentaLia.HttpUtis.NewResponse（流式接口每一行的数据）
    /// </summary>
    public class AiResponse<T> : FentaLia.HttpUtis.NewResponse<T> { }
}
