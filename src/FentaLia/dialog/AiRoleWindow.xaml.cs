/*
 * Edits the AI answer role kept in application settings. The box starts with the saved value, or
 * "" if none is saved. The confirm Border trims the text, saves it and closes; the close icon
 * closes without saving.
 */
using FentaLia.Properties;
using System.Windows;
using System.Windows.Input;

namespace FentaLia.dialog
{
    /// <summary>
    /// 设置AI回答时使用的角色（保存到 Settings.Default.AiRole）
    /// </summary>
    public partial class AiRoleWindow : Window
    {
        public AiRoleWindow()
        {
            InitializeComponent();
            TbRole.Text = Settings.Default.AiRole ?? "";
        }

        private void igClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Settings.Default.AiRole = TbRole.Text.Trim();
            Settings.Default.Save();
            Close();
        }
    }
}
