/*
 * Loads the first page of up to 100 entries from the api/Member/GetStudentCodeUserList endpoint as
 * soon as the window is built. A loading overlay covers LoadingGrid while the request runs.
 * Afterwards the window shows the total count and the list, or reveals the gdNoData panel when the
 * response, its items or the call itself fails. The title border drags the window and the image
 * closes it.
 */
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Control;
using QualaRio.Network;
using QualaRio.Utils;
using FentaLia.NetBean;

namespace FentaLia.WindowXaml;


public partial class BindUserWindow : Window
{
    
    public BindUserWindow()
    {
        InitializeComponent();
        GetData();
    }

    /// <summary>
    /// Only ApiException is caught; either way the overlay is hidden before the result is shown.
    /// </summary>
    private async void GetData()
    {
        LoadingOverlay.Show(LoadingGrid, "获取中...");

        try
        {
            var data = await NetworkManager.GetAsync<BindUser>("api/Member/GetStudentCodeUserList",new
            {
                pageIndex ="1",
                pageSize ="100",
            });
            LoadingOverlay.Hide();
            if (data != null)
            {
                 
                // The count comes from TotalCount as reported, while only one page of at most 100
                // items is ever listed.
                tbNum.Text =data.TotalCount.ToString();
                if(data.Items!=null && data.Items.Count > 0)
                {
                    listView.ItemsSource = data.Items;
                    gdNoData.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gdNoData.Visibility = Visibility.Visible;
                }

            }
            else
            {
                gdNoData.Visibility = Visibility.Visible;
            }

        }
        catch (ApiException ex)
        {
            LoadingOverlay.Hide();
            gdNoData.Visibility= Visibility.Visible;
            OftenUtlis.ShowTips(ex.Message);
        }
    }

    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.Close();
    }

    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // DragMove throws when the left button is not pressed, and that exception is swallowed
            // here.
            DragMove();
        }
        catch
        { }
    }
}
