/*
 * Holds one purchasable item with its price, daily and total points and a selection flag. Id, Type
 * and MontylyLevel are nullable, so a missing value stays null rather than 0.
 */
namespace WpfAppTest.Model
{
    /// <summary>
    /// 商品（Type 1点数 2会员，MontylyLevel 1黄金 2钻石）
    /// </summary>
    public class GoodsBean
    {
        public int? Id { get; set; }
        public string GoodName { get; set; }
        public double Price { get; set; }
        public int? Type { get; set; }
        public int? MontylyLevel { get; set; }
        public double DailyPoint { get; set; }
        public double TotalPoint { get; set; }
        public bool IsSelect { get; set; }
    }
}
