/*
 * A WPF user control that acts as a three-tab switcher, putting one child panel into its content
 * host and highlighting the matching tab. The constructor shows tab 1, and each tab's left-click
 * handler calls InitView with that tab's index. InitView builds a fresh panel and recolours all
 * three tabs every time, so exactly one tab looks selected after any valid call.
 */
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Utils;

namespace FentaLia.Control.Meeting
{
    /// <summary>
    /// MeetingControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingControl : UserControl
    {
        public MeetingControl()
        {
            InitializeComponent();
            // Starts on the meeting tab so the host is never empty after construction.
            InitView(1);
        }



        /// <summary>
        /// Each call creates a new child control, even when the same tab is clicked again, so state
        /// in the previous panel is dropped. Values other than 1, 2 or 3 change nothing.
        /// </summary>
        private void InitView(int type)
        {

            switch (type)
            {
                case 1:
                    this.Content.Content = new DoubleMeetControl();
                    // The selected tab gets #E6F3ED with #63B893 text. Every other tab gets white
                    // with #B3000000, which is black at alpha 0xB3, so partly transparent.
                    this.FunctionMeeting.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                    this.TbMeeting.Foreground = OftenUtlis.ColorToBrush("#63B893");

                    this.FunctionRecord.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbRecord.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    this.FunctionSet.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbSet.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                case 2:
                    this.Content.Content = new Tscy.TscyRecordControl(22);
                    this.FunctionMeeting.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbMeeting.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    this.FunctionRecord.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                    this.TbRecord.Foreground = OftenUtlis.ColorToBrush("#63B893");

                    this.FunctionSet.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbSet.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                case 3:
                    this.Content.Content = new MeetingFontControl();
                    this.FunctionMeeting.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbMeeting.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    this.FunctionRecord.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                    this.TbRecord.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    this.FunctionSet.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                    this.TbSet.Foreground = OftenUtlis.ColorToBrush("#63B893");
                    break;
            }
        }


        /// <summary>
        /// The click handlers map meeting to 1, record to 2 and set to 3.
        /// </summary>
        private void FunctionMeeting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(1);

        }

        private void FunctionRecord_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(2);
        }

        private void FunctionSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(3);
        }
    }
}
