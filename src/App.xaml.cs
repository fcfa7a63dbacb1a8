using System.Windows;

namespace FentaLia
{
    /// <summary>
    /// The start: opens the login window or the main window (see Startup).
    /// </summary>
    public partial class App : Application
    {
    }
}
