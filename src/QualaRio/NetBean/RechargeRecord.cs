namespace QualaRio.NetBean
{
    /// <summary>
    /// 即 WpfAppTest.Model.RechargeRecordBean（充值记录）
    /// </summary>
    public class RechargeRecord : WpfAppTest.Model.RechargeRecordBean { }
}
