namespace FentaLia.NetBean
{
    /// <summary>
    /// 即 WpfAppTest.Model.BindUserBean（关联的学号用户）
    /// </summary>
    class BindUser : WpfAppTest.Model.BindUserBean { }
}
