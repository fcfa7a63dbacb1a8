/*
 * Position and size of the screen area chosen for screen translation, stored as doubles.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 屏幕翻译选定的区域
    /// </summary>
    public class ScreenAreaBean
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
    }
}
