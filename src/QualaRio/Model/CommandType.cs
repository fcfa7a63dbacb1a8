/*
 * Integer codes for EventMain.MainType (5 is OPEN_SCREEN, 6 is CLOSE_SCREEN) and the FunctionType
 * enum, whose only value is TwoSpeaker, 22.
 */
namespace QualaRio.Model
{
    /// <summary>
    /// 主窗口事件类型（EventMain.MainType）
    /// </summary>
    public static class CommandType
    {
        public const int OPEN_SCREEN = 5;
        public const int CLOSE_SCREEN = 6;
    }

    /// <summary>
    /// 功能类型
    /// </summary>
    public enum FunctionType
    {
        TwoSpeaker = 22,
    }
}
