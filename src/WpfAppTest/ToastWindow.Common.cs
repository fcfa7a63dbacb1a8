/*
 * Holds three buttons that exercise a local SQLite file. One opens a connection and shows whether
 * it is open, one creates the LocalAsrBean table, and one inserts sample data. Each handler opens
 * and disposes its own connection.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WpfAppTest.Common;
using WpfAppTest.dialog;
using WpfAppTest.Model;

namespace WpfAppTest
{
    /// <summary>
    /// ToastWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToastWindow : Window
    {
        /// <summary>
        /// A relative path, so the file is resolved against the process's working directory, not
        /// the executable's folder.
        /// </summary>
        string dbPath = "Ymw.db";

        public ToastWindow()
        {
            InitializeComponent();
        }

        //查询
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            using (var connection = new SqliteConnection($"Data Source={dbPath};"))
            {
                // Opening creates the database file if it does not exist, so this reports True
                // even on the first run.
                connection.Open();
                bool isConnected = connection.State == System.Data.ConnectionState.Open;
                Tips.Text = "连接状态：" + isConnected;
            }
        }

        //创表
        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            using (var connection = new SqliteConnection($"Data Source={dbPath};"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // IF NOT EXISTS makes repeated clicks harmless; the insert handler requires this
                // table to exist first.
                command.CommandText = @"
                    CREATE TABLE IF NOT EXISTS LocalAsrBean (
                        Id INTEGER PRIMARY KEY AUTOINCREMENT,
                        Text TEXT,
                        Type INTEGER
                    )";
                command.ExecuteNonQuery();
            }
        }

        //添加数据
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            List<LocalAsrBean> list=new List<LocalAsrBean>();
            for (int i = 0; i < 100; i++)
            {
                list.Add(new LocalAsrBean("测试"+i.ToString(),i));
            }
            
            // The 100 sample objects are serialized into one JSON string and stored as a single
            // row with Type 1, so each click adds one row, not 100.
            var json = JsonUtils.ObjectToJson(list);

            using (var connection = new SqliteConnection($"Data Source={dbPath};"))
            {
                connection.Open();

                var command = connection.CreateCommand();
                command.CommandText =
                    @"INSERT INTO LocalAsrBean (Text, Type) VALUES (@Text, @Type)";
                command.Parameters.AddWithValue("@Text", json);
                command.Parameters.AddWithValue("@Type", 1);

                command.ExecuteNonQuery();
            }

        }


    }
}
