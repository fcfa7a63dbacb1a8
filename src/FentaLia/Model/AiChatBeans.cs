namespace FentaLia.Model
{
    /// <summary>
    /// AI 对话的一条消息（type 1 我，2 AI；messageType 0 文字，1 文件，2 图片）
    /// </summary>
    public class AiChatRecord
    {
        /// <summary>
        /// Values are stored as given; nothing checks that type and messageType hold one of the
        /// codes listed in the summary.
        /// </summary>
        public AiChatRecord(long idLong, string id, string message, int type, int messageType, string? fileId, string? fileName, string? imageList)
        {
            this.idLong = idLong;
            this.id = id;
            this.message = message;
            this.type = type;
            this.messageType = messageType;
            this.fileId = fileId;
            this.fileName = fileName;
            this.imageList = imageList;
        }

        /// <summary>
        /// idLong and id are separate values, both supplied by the caller.
        /// </summary>
        public long idLong { get; set; }
        public string id { get; set; }
        public string message { get; set; }
        public int type { get; set; }
        public int messageType { get; set; }
        public string? fileId { get; set; }
        public string? fileName { get; set; }
        public string? imageList { get; set; }
    }

    /// <summary>
    /// 保存的 AI 会话
    /// </summary>
    public class SessionBean
    {
        public SessionBean(string keyId, string sessionId, string reName, string aiName)
        {
            KeyId = keyId;
            SessionId = sessionId;
            ReName = reName;
            AiName = aiName;
        }

        public string KeyId { get; set; }
        public string SessionId { get; set; }
        public string ReName { get; set; }
        public string AiName { get; set; }
    }

    /// <summary>
    /// 消息里的图片（保存在 Html 目录的文件名）
    /// </summary>
    public class AiImageBean
    {
        public AiImageBean(string imageId, string imageUrl)
        {
            this.imageId = imageId;
            this.imageUrl = imageUrl;
        }

        public string imageId { get; set; }
        public string imageUrl { get; set; }
    }

    /// <summary>
    /// 网页发来的操作
    /// </summary>
    public class JsMethod
    {
        /// <summary>
        /// There are no initializers, so any property that the page's message omits stays null.
        /// </summary>
        public string Action { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// 文件上传结果
    /// </summary>
    public class UploadBean
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string id { get; set; }
    }

    /// <summary>
    /// OSS 上传参数
    /// </summary>
    public class OssBean
    {
        /// <summary>
        /// All fields stay null until filled from the response; nothing here checks that they are
        /// present.
        /// </summary>
        public string endpoint { get; set; }
        public string accessKeyId { get; set; }
        public string accessKeySecret { get; set; }
        public string securityToken { get; set; }
        public string region { get; set; }
        public string bucketName { get; set; }
        public string objectName { get; set; }
        public string url { get; set; }
    }
}
