/*
 * Exposes one user-scoped string, AiRole, through a single shared instance. An unset value reads
 * as the empty string from its default.
 */
using System.Configuration;

namespace FentaLia.Properties
{
    /// <summary>
    /// 用户设置（保存在用户的 user.config 中）
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that property reads and writes lock across threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// AI回答时使用的角色（AiRoleWindow 中设置）
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AiRole
        {
            get => (string)this[nameof(AiRole)];
            set => this[nameof(AiRole)] = value;
        }
    }
}
