/*
 * A membership card with a title, a description and its list of goods. Each Good carries a price,
 * points, a duration, display labels and a Selected flag.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 会员卡及其商品
    /// </summary>
    public class MemberBean
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public List<Good> Goods { get; set; }

        public class Good
        {
            public string Id { get; set; }
            public string GoodName { get; set; }
            public double Price { get; set; }
            public double Point { get; set; }
            public int Duration { get; set; }
            public string Alias { get; set; }
            public string Label { get; set; }
            public string Firstlable { get; set; }
            public bool Issub { get; set; }
            /// <summary>
            /// A plain property with no change notification, so setting it later does not refresh a
            /// bound view.
            /// </summary>
            public bool Selected { get; set; }
        }
    }
}
