/*
 * Renders one purchasable good as a card with name, price and description, styled as selected or
 * plain. Each card keeps its index and the one owning panel set by whichever constructor built it.
 * A left click asks that owner to rebuild its card list with this index selected, so selection
 * state lives in the owner, not in the card.
 */
using FentaLia.Control.Member;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Utils;

namespace QualaRio.Control.Function
{
    /// <summary>
    /// GoodsControl.xaml 的交互逻辑
    /// </summary>
    public partial class GoodsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Index of this card in the owner's list, handed back on click so the owner knows which
        /// card to select.
        /// </summary>
        private readonly int pos;
        /// <summary>
        /// Only one of these three owner fields is set, depending on the constructor used; the
        /// other two stay null.
        /// </summary>
        private readonly MemberVipControl memberVipControl;
        private readonly MemberScreenControl memberScreenControl;
        private readonly MemberDiamondControl memberDiamondControl;

        public GoodsControl(string name, string price, string desc, bool isSelect, int pos, MemberVipControl memberVipControl)
        {
            // Must run first, because the named XAML elements such as TbName and BrBg do not exist
            // until InitializeComponent runs.
            InitializeComponent();
            this.pos = pos;
            this.memberVipControl = memberVipControl;
            TbName.Text = name;
            TbPrcie.Text = price;
            TbDesc.Text = desc;
            // Selected cards get a distinct border colour; unselected cards use the same colour
            // for background and border, so no border shows.
            if (isSelect)
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#FCF4E9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#DDB465");
            }
            else
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#F9F9F9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#F9F9F9");
            }
        }

        public GoodsControl(string name, string price, string desc, bool isSelect, int pos, MemberScreenControl memberScreenControl)
        {
            InitializeComponent();
            this.pos = pos;
            this.memberScreenControl = memberScreenControl;
            TbName.Text = name;
            TbPrcie.Text = price;
            TbDesc.Text = desc;
            if (isSelect)
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#FCF4E9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#DDB465");
            }
            else
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#F9F9F9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#F9F9F9");
            }
        }

        public GoodsControl(string name, string price, string desc, bool isSelect, int pos, MemberDiamondControl memberDiamondControl)
        {
            InitializeComponent();
            this.pos = pos;
            this.memberDiamondControl = memberDiamondControl;
            TbName.Text = name;
            TbPrcie.Text = price;
            TbDesc.Text = desc;
            if (isSelect)
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#FCF4E9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#DDB465");
            }
            else
            {
                BrBg.Background = OftenUtlis.ColorToBrush("#F9F9F9");
                BrBg.BorderBrush = OftenUtlis.ColorToBrush("#F9F9F9");
            }
        }

        private void BrBg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The null-conditional calls let one handler serve all three owner types, and only the
            // owner set by the constructor is called. That owner rebuilds every card, so this card
            // is replaced rather than restyled.
            memberVipControl?.SetMemberView(pos);
            memberScreenControl?.SetMemberView(pos);
            memberDiamondControl?.SetMemberView(pos);
        }
    }
}
