/*
 * Shows one product card with a name, price and description, styled at construction as selected
 * (warm background, gold border) or unselected (flat grey). Each of the four constructors stores
 * the card's index and exactly one owner: a member control or one of three member windows. The
 * other three owner fields stay null. A left click on the card's border sends the index back
 * through whichever owner is set, and that owner's SetData decides the new selection. In
 * ScreenMemberWindow, SetData rebuilds every card.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// ProductControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductControl : UserControl
    {
        /// <summary>
        /// This is the product's index in the owner's list. It is passed back unchanged on click so
        /// the owner can select the matching item.
        /// </summary>
        private readonly int pos;
        /// <summary>
        /// Only one of these four owner references is non-null, depending on which constructor ran.
        /// The click handler relies on this to notify a single owner.
        /// </summary>
        private readonly MemberVipControl memberVip;
        private readonly ScreenMemberWindow screenMember;
        private readonly HighMemberWindow highMemberWindow;
        private readonly DiamondMemberWindow diamondMemberWindow;
        public ProductControl(string name, string price, string desc, bool isSelect, int pos, MemberVipControl memberVip)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            tbDesc.Text = desc;
            this.pos = pos;
            this.memberVip = memberVip;

            // The highlight is fixed here and never changed later, so an owner changes the
            // selection by replacing the cards rather than restyling them.
            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }

        /// <summary>
        /// Same as the constructor above, but it reports to a ScreenMemberWindow, whose SetData
        /// clears and recreates all cards on each click.
        /// </summary>
        public ProductControl(string name, string price, string desc, bool isSelect, int pos, ScreenMemberWindow screenMember)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            tbDesc.Text = desc;
            this.pos = pos;
            this.screenMember = screenMember;

            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }

        public ProductControl(string name, string price, string desc, bool isSelect, int pos, HighMemberWindow highMemberWindow)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            tbDesc.Text = desc;
            this.pos = pos;
            this.highMemberWindow = highMemberWindow;

            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }

        public ProductControl(string name, string price, string desc, bool isSelect, int pos, DiamondMemberWindow diamondMemberWindow)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            tbDesc.Text = desc;
            this.pos = pos;
            this.diamondMemberWindow = diamondMemberWindow;

            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }
        private void brBg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The null-conditional calls skip the three unset owners. Clicking a card that is
            // already selected still calls SetData.
            memberVip?.SetData(pos);
            screenMember?.SetData(pos);
            highMemberWindow?.SetData(pos);
            diamondMemberWindow?.SetData(pos);
        }
    }
}
