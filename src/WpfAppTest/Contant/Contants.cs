/*
 * Holds application-wide static values: a SQLite connection string that names a relative database
 * file, display labels for the recognition and translation features, a host name and download
 * addresses, membership level numbers and log category numbers. All of these are mutable static
 * fields rather than constants, so an assignment anywhere changes the value for every reader.
 */
using System.IO;

namespace WpfAppTest.Contant
{
    public static class Contants
    {
        public static  string Sqlite = "Data Source=FentaLia.db";
        public static string High = "高精识别";
        public static string Super = "超精识别";
        public static string Voice = "语音识别";
        public static string Headset = "耳机翻译";
        public static string Picture = "图片翻译";
        public static string Live = "直播翻译";
        public static string Screen = "屏幕翻译";
        public static string File = "文档翻译";
        public static string LiveInterview = "直播会议";
        public static string AnswerSuper = "AI面试提示";
        public static string DoubleSuper = "双语同传";
        public static string PingUrl = "apis.translator.example";
        public static string DownloadX64 = "https://aka.ms/vs/16/release/vc_redist.x64.exe";
        public static string DownloadX86 = "https://aka.ms/vs/16/release/vc_redist.x86.exe";

        public static string WebDownloadX64 = "https://go.microsoft.com/fwlink/?linkid=2124701";
        public static string WebDownloadX86 = "https://go.microsoft.com/fwlink/?linkid=2099617";

        /// <summary>
        /// The level values are not contiguous: 0, 2, 3 and 4, with no field for 1.
        /// </summary>
        public static int VipLevelNo = 0;
        public static int VipLevelGold = 2;
        public static int VipLevelDiamond = 3;
        public static int VipLevelScreen = 4;


        public static int HttpLog = 1;
        public static int NormalLog = 2;

    }
}
