/*
 * Offers x64 and x86 download buttons whose link comes from the type passed to the constructor.
 * Each button opens the chosen link through the shared web helper and then closes the window.
 */
using System.Windows;

namespace QualaRio.WindowXaml
{
    /// <summary>
    /// DownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadWindow : Window
    {

        /// <summary>
        /// Only 0 and 1 select a link pair; any other value leaves the URL empty.
        /// </summary>
        private readonly int type;

        public DownloadWindow(int type)
        {
            InitializeComponent();
            this.type = type;


        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btx64_Click(object sender, RoutedEventArgs e)
        {
            string url = "";
            // For example, type 1 with this button gives the x64 link of the second pair.
            if (type == 0)
            {
                url = "https://go.microsoft.com/fwlink/?linkid=2124701";
            }
            else if (type == 1)
            {
                url = "https://aka.ms/vs/16/release/vc_redist.x64.exe";
            }
            // The window closes after this call whatever link was picked.
            Utils.OftenUtlis.OpenWeb(url);
            this.Close();
        }



        private void Btx86_Click(object sender, RoutedEventArgs e)
        {
            string url = "";
            if (type == 0)
            {
                url = "https://go.microsoft.com/fwlink/?linkid=2099617";
            }
            else if (type == 1)
            {
                url = "https://aka.ms/vs/16/release/vc_redist.x86.exe";
            }
            Utils.OftenUtlis.OpenWeb(url);
            this.Close();
        }


        private void BtCustomer_Click(object sender, RoutedEventArgs e)
        {
        }


    }
}
