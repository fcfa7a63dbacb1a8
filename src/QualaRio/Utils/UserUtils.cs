/*
 * Reads the login state and the user record from UserManager and asks OftenUtils to refresh them.
 * It handles a lost session by clearing data and publishing an EventMain. It also reads each
 * function's last chosen languages from AppStorage as JSON.
 */
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using Newtonsoft.Json;
using QualaRio.Model;
using QualaRio.Network;
using SOLVODEX_MEET.Utils;
using WpfAppTest.Common;

namespace QualaRio.Utils
{
    /// <summary>
    /// 用户信息：即本版的 UserManager 中的登录用户
    /// </summary>
    public class UserUtils
    {
        /// <summary>
        /// 各功能保存语言记录的键（1、5、19 无人保存：读到 null，用默认语言；16 由 MoreSsControl 写、读）
        /// </summary>
        private static readonly Dictionary<int, string> LanRecordKeys = new()
        {
            { 2, "LanRecordHigh" },
            { 4, "LanRecordVoice" },
            { 6, "LanRecordDocWr" },
            { 13, "LanRecordScreen" },
            { 16, "LanRecordLive" },
            { 17, "LanRecordHeadset" },
            { 18, "LanRecordDouble" },
        };

        public static bool IsLogin()
        {
            UserBean? user = GetUserInfo();
            // A null user counts as not logged in. Only IsLogin equal to 1 counts as logged in.
            return user != null && user.IsLogin == 1;
        }

        public static UserBean? GetUserInfo()
        {
            return UserManager.Instance.GetBasicData();
        }

        public static void RefreshUserInfo()
        {
            OftenUtils.GetUserInfo();
        }

        /// <summary>
        /// 账号在其他设备登录：清除登录信息，回到未登录
        /// </summary>
        public static void HandleUnauthorized()
        {
            OftenUtils.ClearData();
            // Published after the clear, so subscribers already see the cleared login state.
            SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 0 });
        }

        /// <summary>
        /// 某功能上次所选的语言（没有则为 null）
        /// </summary>
        public static LanRecordBean? GetLanRecord(int functionType)
        {
            // A function type missing from the table, such as 1, returns null without touching
            // storage.
            if (!LanRecordKeys.TryGetValue(functionType, out string? key))
            {
                return null;
            }
            string json = AppStorage.Instance.Get(key, "");
            // The empty default means nothing has been saved yet, so the result is null.
            // JsonUtil.Settings skips JSON nulls, so the bean keeps its defaults for those
            // members.
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<LanRecordBean>(json, JsonUtil.Settings);
        }
    }
}
