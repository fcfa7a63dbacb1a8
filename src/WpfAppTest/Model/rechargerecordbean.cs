/*
 * Holds one page of recharge records together with a TotalCount. Each Item gives the good's name,
 * its price and a creation time kept as a string.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 充值记录（分页）
    /// </summary>
    public class RechargeRecordBean
    {
        public int TotalCount { get; set; }
        public List<Item> Items { get; set; }

        public class Item
        {
            public string GoodName { get; set; }
            public double Price { get; set; }
            public string CreateTime { get; set; }
        }
    }
}
