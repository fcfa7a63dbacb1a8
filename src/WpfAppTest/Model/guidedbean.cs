/*
 * Holds one review for the guided page: a name, text and a WPF BitmapImage head picture. The
 * constructor sets all three, and each stays writable afterwards.
 */
using System.Windows.Media.Imaging;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 引导充值页的用户评价
    /// </summary>
    public class GuidedBean
    {
        public GuidedBean(string name, string content, BitmapImage head)
        {
            Name = name;
            Content = content;
            Head = head;
        }

        public string Name { get; set; }
        public string Content { get; set; }
        public BitmapImage Head { get; set; }
    }
}
