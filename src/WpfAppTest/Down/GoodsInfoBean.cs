/*
 * Product price and base point amount, both as doubles.
 */
namespace WpfAppTest.Down
{
    /// <summary>
    /// 商品信息
    /// </summary>
    public class GoodsInfoBean
    {
        public double price { get; set; }
        public double basicPoint { get; set; }
    }
}
