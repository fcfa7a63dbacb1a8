/*
 * Hosts an interview window that shows one of two controls, a translate control or a normal
 * control. Both are built once in the constructor and swapped into the Content host by SetView,
 * and the window starts in normal mode. The close button first asks whichever control is active
 * whether it can close. If it cannot, CloseSaveWindow is shown before anything else happens.
 */
using FentaLia.Control.Interview;
using FentaLia.dialog;
using FentaLia.SqliteBean;
using System.Windows;

namespace FentaLia.window
{
    /// <summary>
    /// AiInterview.xaml 的交互逻辑
    /// </summary>
    public partial class AiInterview : Window
    {
        private TranslateControl translateControl;


        private NormalControl normalControl;

        public AiInterview()
        {
            InitializeComponent();
            translateControl = new TranslateControl(this);
            normalControl = new NormalControl(this);
            // SetView also records isTranslate, which the close button later uses to pick which
            // control to check.
            SetView(false);
        }

        private bool isTranslate;


        public void SetView(bool isTranslate)
        {
            this.isTranslate = isTranslate;
            if (isTranslate)
            {
                Content.Content = translateControl;
                // setDefault runs on every switch, not only the first time a control is shown.
                translateControl.setDefault();
            }
            else
            {
                Content.Content = normalControl;
                normalControl.setDefault();
            }
        }


        private async void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (isTranslate)
            {
                if (translateControl.CanClose())
                {
                    this.Close();
                }
                else
                {
                    // Only a true result from the dialog leads to Deduction(3), and the window
                    // stays open afterwards on this path.
                    bool result = CloseSaveWindow.Show(this);
                    if (result)
                    {
                        await translateControl.Deduction(3);

                    }
                }
            }
            else
            {
                if (normalControl.CanClose())
                {
                    this.Close();
                }
                else
                {
                    bool result = CloseSaveWindow.Show(this);
                    if (result)
                    {                   
                        await normalControl.Deduction(3);
                    }
                }
            }

        }

        private void TopBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed, so the empty catch
                // swallows that case.
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch { }
        }
    }
}
