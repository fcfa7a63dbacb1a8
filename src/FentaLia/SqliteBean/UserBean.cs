/*
 * Row shape of the local User table. UserManager.GetBasicData fills every property from the single
 * stored row. InsertData writes the membership and point fields as 0 until an update sets them.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 本地保存的登录用户
    /// </summary>
    public class UserBean
    {
        public string UserId { get; set; }
        public int IsLogin { get; set; }
        public string Head { get; set; }
        public string NickName { get; set; }
        public string ParentStudentCode { get; set; }
        public string MyStudentCode { get; set; }
        public string Token { get; set; }
        //会员类型、会员赠送点数、会员天数
        public int Type { get; set; }
        public double ProvisionalPoint { get; set; }
        public int Duration { get; set; }
        //充值点数
        public double ResidualPoint { get; set; }
        public double HighPoint { get; set; }
        public double SuperPoint { get; set; }
        public int HighDays { get; set; }
        public int ScreenDays { get; set; }
    }
}
