/*
 * Collects endpoint strings: relative API paths resolved against the BaseUrl setting, plus
 * absolute web and websocket addresses. NewHttpURL is a property that rereads the config file on
 * every access, so a changed BaseUrl applies on the next read. Every other member is a writable
 * static field set once when the class loads.
 */
using WpfAppTest.Common;

namespace WpfAppTest.Contant
{
    /// <summary>
    /// 接口地址（相对 App.config 中的 BaseUrl）
    /// </summary>
    public static class HttpUrl
    {
        //流式接口用 HttpClient 直接请求，取同一个 BaseUrl
        public static string NewHttpURL => SettingTagUtils.GetKeyValue(Config.BaseUrl);

        //官网、分享页（占位地址）
        public static string GW_URL = "https://www.fentalia.example/";
        /// <summary>
        /// These end in a query key or a slash, so an id or code is appended directly.
        /// </summary>
        public static string studyUrl = "https://www.fentalia.example/study?code=";
        public static string RoomShareUrl = "https://www.fentalia.example/room?id=";
        public static string RoomWssURL = "wss://api.fentalia.example/ws/room/";

        //登录、用户
        public static string SendCode = "api/user/sendCode";
        /// <summary>
        /// The API paths carry no leading slash.
        /// </summary>
        public static string Login = "api/user/login";
        public static string UserInfo = "api/Member/GetUserInfo";
        public static string LogOffAccount = "api/user/logOff";
        public static string GetConfig = "api/SysConfig/GetSysSwitch";
        public static string GetVersion = "api/SysVersion/GetVersion";
        public static string GetBanner = "api/config/banner";
        public static string GetLinkUs = "api/LinkUs";
        public static string GetPostage = "api/TariffDetail/GetList";
        public static string Feedback = "api/feedback/add";
        public static string UploadFile = "api/file/upload";

        //学员、邀请
        public static string UserCode = "api/study/bindCode";
        /// <summary>
        /// Takes a code and a type, as the cooperation window's query shows.
        /// </summary>
        public static string GetByCode = "api/SysConfig/GetByCode";
        public static string GetBindUser = "api/study/bindUser";
        public static string GetStudyInfo = "api/study/info";
        public static string GetRechargeUser = "api/Member/GetStudentCodeUserList";

        //会员、支付
        public static string GetMemberInfo = "api/Good/GetGoodDetailInfo";
        public static string GetGoods = "api/goods/list";
        public static string GetGoodInfo = "api/goods/info";
        public static string GetOrder = "api/Order/AddNewOrder";
        public static string AliPay = "api/Payment/GetAliPayUrl";
        public static string WechatPay = "api/Payment/GetWeChatNativePay";
        public static string GetRechargeRecord = "api/Order/GetPageList";
        public static string GetConsumeRecord = "api/ConsumeRecord/GetPageList";

        //翻译、扣费
        public static string GetWrToken = "api/Member/GetFMIToken";
        public static string Deduction = "api/Member/BeginTranslateV2";
        /// <summary>
        /// The trailing question mark lets the query string be appended with no further separator.
        /// </summary>
        public static string TranslateImage = "api/Translation/BaiduTanslation?";
        public static string TranslateDoc = "api/Translation/AzureDocumentUpload?";
        public static string CheckDocument = "api/Translation/AzureDocumentStatus";
        public static string AiAnswer = "api/Ai/StreamChatV2";
        public static string CreateRoom = "api/room/create";

        //邮箱登录、注册、找回密码
        public static string SendEmailCode = "api/Member/SendEmailCode";
        public static string Register = "api/Member/Register";
        public static string ForgetPassword = "api/Member/ForgetPassword";
    }
}
