/*
 * Lets the user choose a shortcut's modifier key and key from two lists, reset them to Alt+T, and
 * save them to app settings. The current choice lives in two string fields that start from the
 * saved settings and follow each list's selection. Saving writes both, closes the window, then
 * calls SaveKjj on the ScreenCutWindow passed in, if any.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Control;
using WpfAppTest.Control.Member;
using WpfAppTest.Control.Setting;
using WpfAppTest.Model;

namespace WpfAppTest.window
{
    /// <summary>
    /// ScreenSetAreaWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenSetAreaWindow
    {
        private readonly ScreenCutWindow cutWindow;
        private string modifierKeyString;
        private string keyString;
        public ScreenSetAreaWindow(ScreenCutWindow cutWindow)
        {
            InitializeComponent();
            this.cutWindow = cutWindow;
            InitView();
        }
        private void InitView()
        {
            modifierKeyString = SettingTagUtils.GetKeyValue(Config.ModifierKey);
            keyString = SettingTagUtils.GetKeyValue(Config.Key);
            cz_lan.ItemsSource = OftenUtils.getModifierKeyList();
            cz_lan.SelectedValuePath = "Value";
            cz_lan.DisplayMemberPath = "Name";
            // Lists select by each item's Value, while the handlers below store the item's Name.
            // The saved text must match a Value for the choice to reappear next time.
            cz_lan.SelectedValue = modifierKeyString;
            jp_lan.ItemsSource = OftenUtils.getKeyList();
            jp_lan.SelectedValuePath = "Value";
            jp_lan.DisplayMemberPath = "Name";
            jp_lan.SelectedValue = keyString;
            
         }

        private void cz_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (cz_lan.SelectedItem is CheckBoxItem selectedItem)
            {
                modifierKeyString = selectedItem.Name;
            }
        }
        private void jp_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (jp_lan.SelectedItem is CheckBoxItem selectedItem)
            {
                keyString = selectedItem.Name;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            modifierKeyString = "Alt";
            keyString = "T";
            // Setting SelectedValue raises the selection handlers, which overwrite the fields with
            // the matching item's Name.
            cz_lan.SelectedValue = modifierKeyString;
            jp_lan.SelectedValue = keyString;
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            SettingTagUtils.UpdateAppConfig(Config.ModifierKey, modifierKeyString);
            SettingTagUtils.UpdateAppConfig(Config.Key, keyString);
            Close();
            // Runs after both settings are written and the window is closed. The null check allows
            // a window built with no cut window.
            cutWindow?.SaveKjj();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
