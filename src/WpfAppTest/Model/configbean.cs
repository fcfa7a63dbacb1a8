/*
 * Holds five integer settings as plain properties, each defaulting to zero when unset.
 */
namespace WpfAppTest.Model
{
    internal class ConfigBean
    {
        public int AliPay { get; set; }
        public int MarketPage { get; set; }
        public int HuaweiOpen { get; set; }
        public int GjModel { get; set; }
        public int TxtModel { get; set; }
    }
}
