/*
 * Response shape for image translation. Data holds the recognized text, the translated text, a
 * base64 result image and per-segment entries, each with source, target and corner points. Both
 * Data and Content may be null.
 */
namespace WpfAppTest.Model
{
    /// <summary>
    /// 图片翻译（截图翻译）接口返回
    /// </summary>
    public class ScreenTranslateBean
    {
        public ScreenTranslateData? Data { get; set; }
    }

    public class ScreenTranslateData
    {
        //识别原文
        public string SumSrc { get; set; }
        //译文
        public string SumDst { get; set; }
        //译图 base64
        public string PasteImg { get; set; }
        //分段内容
        public List<ContentBean>? Content { get; set; }
    }

    public class ContentBean
    {
        public string Src { get; set; }
        public string Dst { get; set; }
        //四个角坐标：左上、右上、右下、左下
        public List<PointBean> Points { get; set; }
    }

    public class PointBean
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
