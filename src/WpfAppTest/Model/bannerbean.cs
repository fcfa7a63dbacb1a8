/*
 * Carries a banner's name, image URL, numeric type and address as plain properties.
 */
namespace WpfAppTest.Model
{
    public class BannerBean
    {
        public string Name { get; set; }
        public string BannerUrl { get; set; }
        public int Type { get; set; }
        public string Address { get; set; }
    }
}
