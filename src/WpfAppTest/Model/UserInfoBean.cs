/*
 * Holds a user's profile: identifiers and student codes, a recharge point balance, one membership
 * entry and a list of single-item packages. The membership entry and every package entry share the
 * nested TariffInfo shape of type code, duration and point amount.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 用户信息（接口 UserInfo）
    /// </summary>
    public class UserInfoBean
    {
        public string Id { get; set; }
        public string Avatar { get; set; }
        public string NickName { get; set; }
        public string ParentStudentCode { get; set; }
        public string MyStudentCode { get; set; }
        //充值点数
        public double ResidualPoint { get; set; }
        //会员（黄金/钻石）
        public TariffInfo VipInfos { get; set; }
        //单项套餐：4 屏幕天数 5 超精点数 6 高精点数 7 高精天数
        public List<TariffInfo> TariffInfos { get; set; }

        public class TariffInfo
        {
            public int Type { get; set; }
            public int Duration { get; set; }
            public double Point { get; set; }
        }
    }
}
