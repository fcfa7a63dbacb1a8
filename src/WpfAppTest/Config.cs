/*
 * Holds shared static values: appSettings key names, comparison strings and numbers, integer codes
 * for feature types, and local folder paths. The fields are static and writable rather than const.
 * The first use of any member runs the static initializers, which create the Audio, ScreenCut and
 * Image folders under the base directory.
 */
using System.IO;

namespace WpfAppTest
{
    /// <summary>
    /// 配置项：App.config 中的键名，以及各处比较用的常量
    /// </summary>
    public class Config
    {
        #region App.config 键名

        public static string BaseUrl = "BaseUrl";
        public static string Platform = "Platform";
        public static string Version = "Version";
        public static string VersionCode = "VersionCode";
        public static string OsRegister = "OsRegister";
        public static string IsCreateLogin = "IsCreateLogin";
        public static string IsAutoLogin = "IsAutoLogin";
        public static string QyWx = "QyWx";
        public static string PostageJson = "PostageJson";
        public static string HighModel = "HighModel";
        public static string IsHigh = "IsHigh";
        public static string IS_SHOW = "IS_SHOW";
        public static string NOW_TIME = "NOW_TIME";
        public static string ModifierKey = "ModifierKey";
        public static string Key = "Key";
        public static string IpUrl = "IpUrl";

        #endregion

        #region 取值

        /// <summary>
        /// These match the output of bool.ToString(), so stored settings can be compared with
        /// boolean text or parsed into booleans.
        /// </summary>
        public static string IsTrue = "True";
        public static string IsFalse = "False";
        /// <summary>
        /// Integer flags; the login flow stores True as the user flag when saving a user.
        /// </summary>
        public static int True = 1;
        public static int False = 0;

        /// <summary>
        /// The trailing space is part of the prefix; the login flow saves it in front of the token.
        /// </summary>
        public static string TokenDesc = "Bearer ";
        public static string TokenError = "登录已失效，请重新登录";
        public static string NoPoint = "余额不足";

        //文档翻译状态
        public static string FILE_INCOMPLETE = "NotStarted";
        public static string FILE_SUCCESS = "Succeeded";
        public static string FILE_ERROR = "Failed";

        #endregion

        #region 功能类型（语言记录、历史记录、扣费）

        /// <summary>
        /// Each feature has its own integer code, and none is repeated.
        /// </summary>
        public static int HighType = 2;
        public static int SuperType = 1;
        public static int VoiceType = 4;
        public static int HeadsetType = 17;
        public static int LiveType = 16;
        public static int PictureType = 5;
        public static int ScreenType = 13;
        public static int FileType = 6;
        public static int DoubleType = 18;
        public static int AnswerType = 10;
        public static int AnswerNormalType = 11;
        public static int LeftLiveType = 12;
        public static int RightLiveType = 14;

        #endregion

        #region 本地目录

        public static string AudioFilePath = GetDir("Audio");
        public static string ScreenCutPath = GetDir("ScreenCut");
        public static string ImageFilePath = GetDir("Image");
        /// <summary>
        /// Unlike the folders above, this path is not created and does not end with a separator.
        /// </summary>
        public static string OldHistory = Path.Combine(AppContext.BaseDirectory, "History");

        private static string GetDir(string name)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, name);
            Directory.CreateDirectory(dir);
            // The trailing separator lets callers append a file name directly.
            return dir + Path.DirectorySeparatorChar;
        }

        #endregion
    }
}
