/*
 * Pairs a text with an integer type code, both set by the constructor.
 */
namespace WpfAppTest.Model
{
    public class LocalAsrBean
    {
        public LocalAsrBean(string text, int type)
        {
            Text = text;
            Type = type;
        }

        public string Text { get; set; }
        public int Type { get; set; }
    }
}
