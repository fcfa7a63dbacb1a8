/*
 * Shows one purchasable good as a clickable card and keeps its look in step with its selection
 * state. The constructor copies the good's id, price and point total into public fields, fills the
 * texts and icons according to the isVip and isN flags, and sets IsSelected from good.Selected.
 * Every assignment to IsSelected reruns UpdateView, which swaps the selection tag and the colour
 * palette. A left click on BrBg raises OnClicked, so that the containing list can decide which
 * card is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QualaRio.NetBean;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace FentaLia.Control.Member
{
    /// <summary>
    /// MemberItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberItemControl : UserControl
    {

        /// <summary>
        /// Backing field for IsSelected; it is only written through the property so that the view
        /// is restyled each time.
        /// </summary>
        private bool _isSelected = false;
        /// <summary>
        /// Picks the VIP or point styling in both the constructor and UpdateView; it has to be set
        /// before IsSelected, because that setter reads it.
        /// </summary>
        private bool isVip = false;

        /// <summary>
        /// Kept as strings so the container can read the id and the displayed price straight from a
        /// clicked card.
        /// </summary>
        public string buyId;
        public string price;

        // 声明可选属性 IsSelected
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Every assignment restyles the card, even when the value is unchanged.
                _isSelected = value;
                UpdateView(); // 当属性改变时更新视图状态
            }
        }
        /// <summary>
        /// Point multiplied by Duration, e.g. Point 10 and Duration 3 give 30.
        /// </summary>
        public double totalPoint;


        /// <summary>
        /// Carries the clicked card itself; MemberMControl uses it to select exactly one card at a
        /// time.
        /// </summary>
        public event Action<MemberItemControl> OnClicked;



        public MemberItemControl(MemberBean.Good good, bool isVip,bool isN = false)
        {
            this.InitializeComponent();
            // Must come before the IsSelected assignment below, whose UpdateView call needs the
            // palette flag.
            this.isVip = isVip;
            this.IsSelected = good.Selected;
            this.buyId = good.Id;
            this.price = good.Price + "";
            this.totalPoint = good.Point * good.Duration;
            // GoodName appears only when isN and isVip are both true; every other combination
            // shows Alias.
            if (isN && isVip)
            {
                this.TbName.Text = good.GoodName;
            }
            else
            {
                this.TbName.Text = good.Alias;
            }

            this.TbMark.Text = good.Firstlable;
            this.TbPrice.Text = good.Price + "";
            // VIP cards put Label in TbDesc and show IgVip for subscription goods, while point
            // cards put Label in the TbTag badge (hidden when empty), GoodName in TbDesc, and show
            // IgPoint for subscription goods.
            if (isVip)
            {
                this.IgPoint.Visibility = Visibility.Hidden;
                this.TbDesc.Text = good.Label;
                if (good.Issub)
                {
                    this.IgVip.Visibility = Visibility.Visible;
                }
                else
                {
                    this.IgVip.Visibility = Visibility.Hidden;
                }
              
            }
            else
            {
                this.IgVip.Visibility = Visibility.Hidden;
                this.TbTag.Text = good.Label;
                this.TbDesc.Text = good.GoodName;
                if (string.IsNullOrEmpty(good.Label))
                {
                    this.BrTag.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.BrTag.Visibility = Visibility.Visible;
                }
                if (good.Issub)
                {
                    this.IgPoint.Visibility = Visibility.Visible;
                }
                else
                {
                    this.IgPoint.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Selected cards show IgSelect with a tag image matching the card type and hide the BrMark
        /// badge, while unselected cards do the reverse.
        /// </summary>
        private void UpdateView()
        {
            if (IsSelected)
            {
                this.IgSelect.Visibility = Visibility.Visible;
                this.BrMark.Visibility = Visibility.Hidden;
                if (isVip)
                {
                    this.IgSelect.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_vip_selected_tag.png");
                }
                else
                {
                    this.IgSelect.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_point_selected_tag.png");
                }
            }
            else
            {
                this.IgSelect.Visibility = Visibility.Hidden;
                this.BrMark.Visibility = Visibility.Visible;
            }
            // Selected VIP cards use the #F3950D accent and selected point cards use #4A708A;
            // unselected cards share a white background, a translucent border and black text.
            if (isVip)
            {
                if (IsSelected)
                {
                    this.BrBg.Background = OftenUtlis.ColorToBrush("#FDFBF7");
                    this.BrBg.BorderBrush = OftenUtlis.ColorToBrush("#F3950D");
                    this.TbName.Foreground = OftenUtlis.ColorToBrush("#F3950D");
                    this.TbUnit.Foreground = OftenUtlis.ColorToBrush("#F3950D");
                    this.TbPrice.Foreground = OftenUtlis.ColorToBrush("#F3950D");
                }
                else
                {
                    this.BrBg.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                    this.BrBg.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                    this.TbName.Foreground = OftenUtlis.ColorToBrush("#000000");
                    this.TbUnit.Foreground = OftenUtlis.ColorToBrush("#000000");
                    this.TbPrice.Foreground = OftenUtlis.ColorToBrush("#000000");
                }
            }
            else
            {
                if (IsSelected)
                {
                    this.BrBg.Background = OftenUtlis.ColorToBrush("#F3F6F8");
                    this.BrBg.BorderBrush = OftenUtlis.ColorToBrush("#4A708A");
                    this.TbName.Foreground = OftenUtlis.ColorToBrush("#4A708A");
                    this.TbUnit.Foreground = OftenUtlis.ColorToBrush("#4A708A");
                    this.TbPrice.Foreground = OftenUtlis.ColorToBrush("#4A708A");
                }
                else
                {
                    this.BrBg.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                    this.BrBg.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                    this.TbName.Foreground = OftenUtlis.ColorToBrush("#000000");
                    this.TbUnit.Foreground = OftenUtlis.ColorToBrush("#000000");
                    this.TbPrice.Foreground = OftenUtlis.ColorToBrush("#000000");
                }
            }          
        }

        /// <summary>
        /// Only raises the event; the selection change itself is left to the subscriber.
        /// </summary>
        private void BrBg_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnClicked?.Invoke(this);
        }
    }
}
