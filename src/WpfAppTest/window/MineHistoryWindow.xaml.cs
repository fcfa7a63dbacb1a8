/*
 * Hosts a CaptionsControl and offers a one-time import of older history stored as JSON files in
 * the Config.OldHistory folder. Clicking the import button disables it and parses every file in
 * creation order. It then writes each record through HistoryManager and its text pairs through
 * HistoryListManager, reloads the control, passes the folder to FileUtils.DeleteFile and shows a
 * toast with the count.
 */
using Microsoft.Win32;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Control.Setting;

namespace WpfAppTest.window
{
    /// <summary>
    /// MineHistoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MineHistoryWindow
    {
        /// <summary>
        /// Kept so GetOldHistory can call InitData on it after an import.
        /// </summary>
        private CaptionsControl captionsControl;

        public MineHistoryWindow()
        {
            InitializeComponent();
            captionsControl = new CaptionsControl();
            content.Content = captionsControl;
            // Decided once at construction, so the button does not update if the folder appears or
            // disappears later.
            if (!Directory.Exists(Config.OldHistory))
            {
                export.Visibility = Visibility.Hidden;
            }
            else
            {
                export.Visibility = Visibility.Visible;
            }
        }

        private void ToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        private async Task GetOldHistory()
        {
            List<OldHistoryBean> list = new List<OldHistoryBean>();
            // Only reading and parsing sit in the try. A missing or empty folder, an unreadable
            // file or bad JSON shows a toast and returns before any database write.
            try
            {
                if (!Directory.Exists(Config.OldHistory))
                {
                    OftenUtils.ShowToast("暂时记录可恢复");
                    return;
                }
                string[] files = Directory.GetFiles(Config.OldHistory, "*.json").OrderBy(file => File.GetCreationTime(file)).ToArray();
                if (files.Length > 0)
                {
                    foreach (var file in files)
                    {
                        OldHistoryBean bean = JsonConvert.DeserializeObject<OldHistoryBean>(File.ReadAllText(file));
                        // A file whose content deserializes to null is skipped.
                        if (bean != null)
                        {
                            list.Add(bean);
                        }
                    }
                }
                else
                {
                    OftenUtils.ShowToast("暂时记录可恢复");
                    return;
                }
            }
            catch (Exception ex)
            {
                OftenUtils.ShowToast(ex.Message);
                return;
            }
            // If no file parsed to a bean, nothing is written, the folder stays and no toast is
            // shown.
            if (list.Count > 0)
            {
                foreach (OldHistoryBean bean in list)
                {
                    var title = bean.Id.ToString();
                    var time = bean.TotalTime.ToString();
                    var filePath = bean.FilePath.ToString();
                    var typeName = bean.TypeName.ToString();
                    // A type name that matches none of the constants keeps 0. For example, a name
                    // equal to Contants.Live yields Config.LiveType.
                    int type = 0;
                    if (typeName.Equals(Contants.Super))
                    {
                        type = Config.SuperType;
                    }
                    else if (typeName.Equals(Contants.High))
                    {
                        type = Config.HighType;
                    }
                    else if (typeName.Equals(Contants.Voice))
                    {
                        type = Config.VoiceType;
                    }
                    else if (typeName.Equals(Contants.Headset))
                    {
                        type = Config.HeadsetType;
                    }
                    else if (typeName.Equals(Contants.Live))
                    {
                        type = Config.LiveType;
                    }
                    // The Id is passed as both the first and third argument here, and as the first
                    // two arguments of each InsertData below.
                    await HistoryManager.Instance.UpdateData(title, time, title, filePath, typeName, type);
                    var recordJson = bean.RecordJson.ToString();
                    if (!string.IsNullOrEmpty(recordJson))
                    {
                        // Each array element's OriginalText and TranslateText become one row, so a
                        // two-item array gives two InsertData calls.
                        var jsonList = JArray.Parse(recordJson).Select(p => new OldListBean { OriginalText = (string)p["OriginalText"], TranslateText = (string)p["TranslateText"] }).ToList();
                        if (jsonList.Count>0)
                        {
                            foreach (OldListBean listBean in jsonList)
                            {
                                await HistoryListManager.Instance.InsertData(title, title, listBean.OriginalText, listBean.TranslateText);
                            }
                        }
                    }
                }
                captionsControl.InitData();
                FileUtils.DeleteFile(Config.OldHistory);
                // The count is the number of parsed files, not the number of inserted text rows.
                OftenUtils.ShowToast("恢复有效记录" + list.Count + "成功");
            }

        }

        private async void export_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The button stays disabled for the whole awaited import, so repeated clicks cannot
            // start overlapping imports.
            export.IsEnabled = false;
            await GetOldHistory();
            export.IsEnabled = true;
        }

    }
}
