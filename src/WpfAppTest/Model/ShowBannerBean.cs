/*
 * A banner item for display that pairs a name and an integer type with an image already loaded,
 * all set through the constructor.
 */
using System.Windows.Media;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 轮播图显示
    /// </summary>
    public class ShowBannerBean
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public ImageSource Image { get; set; }

        public ShowBannerBean(string name, int type, ImageSource image)
        {
            Name = name;
            Type = type;
            Image = image;
        }
    }
}
