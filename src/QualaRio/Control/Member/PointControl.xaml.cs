/*
 * Shows one selectable card with a good's name and price. When clicked, it asks the owning
 * MemberPointControl to rebuild all cards with this card's index as the selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Utils;

namespace QualaRio.Control.Member;

public partial class PointControl : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Index into the owner's memberBeans list, fixed at construction.
    /// </summary>
    private readonly int pos;
    private readonly MemberPointControl memberPointControl;

    public PointControl(string name, string price, bool isSelect, int pos, MemberPointControl memberPointControl)
    {
        InitializeComponent();
        this.memberPointControl = memberPointControl;
        this.pos = pos;
        TbName.Text = name;
        TbPrice.Text = price;
        // The selection style is set once here, so a change of selection replaces the card instead
        // of restyling it.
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
        memberPointControl?.SetMemberView(this.pos);
    }
}
