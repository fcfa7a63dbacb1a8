/*
 * Holds a point total, a count and one page of users who recharged, each item giving an account,
 * its points and a creation time.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 学霸卡充值用户
    /// </summary>
    public class RechargeUserBean
    {
        public double Point { get; set; }
        public int Num { get; set; }
        public PageListDto PageList { get; set; }

        public class PageListDto
        {
            public List<ItemDto> Items { get; set; }
        }

        public class ItemDto
        {
            public string Account { get; set; }
            public double Point { get; set; }
            public string CreateTime { get; set; }
            /// <summary>
            /// Joins the three fields with two spaces between each, so Account "u1", Point 5 and
            /// CreateTime "t" give "u1  5  t".
            /// </summary>
            public override string ToString() => $"{Account}  {Point}  {CreateTime}";
        }
    }
}
