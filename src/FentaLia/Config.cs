namespace FentaLia
{
    /// <summary>
    /// FentaLia.* 下的文件按 Config 取同一份配置
    /// </summary>
    public class Config : WpfAppTest.Config { }
}
