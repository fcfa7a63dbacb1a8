/*
 * Shows the signed-in user's profile page. On construction it fetches user info from
 * HttpUrl.UserInfo behind a loading window, fills the name, avatar, id and point fields, picks one
 * membership panel through SetVipInfo and stores the figures with UserManager. The studyCode field
 * is set by that fetch and is what the copy-id handler puts on the clipboard. The other click
 * handlers either open modal windows or publish an EventMain on SimpleEventBus. isExpand records
 * whether the lower points panel is open, and only setPointView changes it.
 */
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;
using WpfAppTest.window;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;
using ClipboardUtils = QualaRio.Utils.ClipboardUtils;


namespace WpfAppTest.Control
{
    /// <summary>
    /// MineControl.xaml 的交互逻辑
    /// </summary>
    public partial class MineControl : UserControl
    {
        /// <summary>
        /// Starts false, so the constructor's setPointView call opens with gdExpand4 hidden;
        /// Grid_MouseLeftButtonDown_7 reads it to pick the opposite state on each click.
        /// </summary>
        private bool isExpand = false;
        /// <summary>
        /// Stays null until GetUserInfo gets a successful response with a non-null Result;
        /// Border_MouseLeftButtonDown_7 checks it before copying.
        /// </summary>
        private string studyCode;


        public MineControl()
        {
            // InitializeComponent must run first because GetUserInfo and setPointView write to
            // named elements that it creates.
            InitializeComponent();
            // GetUserInfo is async void, so the constructor does not wait for it; the text fields
            // fill in later, when the request returns.
            GetUserInfo();
            setPointView(isExpand);
        }
        
        /// <summary>
        /// 获取用户信息
        /// </summary>
        private async void GetUserInfo()
        {
            // The request runs inside BaseLoadingWindow.ShowAsync, and all control updates go back
            // through Dispatcher.InvokeAsync so the named elements are touched on the dispatcher
            // thread.
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<UserInfoBean> baseResponse = await HttpUtils.BaseGetAsync<UserInfoBean>(HttpUrl.UserInfo, null);

                await Dispatcher.InvokeAsync(async () =>
                {
                    // A null response, a failed one or a null Result leaves every field as it was,
                    // including studyCode, and nothing is written through UserManager.
                    if (baseResponse != null && baseResponse.IsSucceed)
                    {
                        UserInfoBean bean = baseResponse.Result;
                        if (bean != null)
                        {
                            studyCode = bean.MyStudentCode;
                            tv_card.Text = "id：" + studyCode;
                            //保存数据库
                            string id = bean.Id;
                            string avatar = bean.Avatar;
                            string name = bean.NickName;
                            string pid = "";
                            // pid keeps "" when ParentStudentCode is null or empty, so UpdateData
                            // is never handed a null parent code.
                            if (!string.IsNullOrEmpty(bean.ParentStudentCode))
                            {
                                pid = bean.ParentStudentCode;
                            }


                            // These defaults stand when VipInfos is null or TariffInfos has no
                            // matching entries; with no VipInfos, for example, SetVipInfo receives
                            // level 0 and duration 0.
                            int monthlyLevel = 0;
                            double point = 0;
                            int duration = 0;

                            double residualPoint = bean.ResidualPoint;
                            double high_point = 0;
                            double screen_point = 0;//浸入字幕点数
                            int sceen_day = 0;
                            int high_day = 0;

                            //设置头像
                            ig_head.Source = OftenUtils.GetImgBitmap(avatar);
                            tv_name.Text = name;
                            tv_point.Text = residualPoint.ToString();


                            //黄金或钻
                            UserInfoBean.TariffInfo t1 = bean.VipInfos;
                            if (t1 != null)
                            {
                                monthlyLevel = t1.Type;
                                duration = t1.Duration;
                                point = t1.Point;
                            }

                            List<UserInfoBean.TariffInfo> t2 = bean.TariffInfos;
                            if (t2 != null && t2.Count > 0)
                            {
                                // Each entry's Type decides which single value it supplies. Type 4
                                // sets sceen_day from Duration, 5 sets screen_point from Point, 6
                                // sets high_point from Point and 7 sets high_day from Duration.
                                // Other types are ignored, and a later entry of the same type
                                // overwrites an earlier one.
                                foreach (UserInfoBean.TariffInfo item in t2)
                                {
                                    if (item.Type == 4)
                                    {
                                        sceen_day = item.Duration;
                                    }
                                    else if (item.Type == 5)
                                    {
                                        screen_point = item.Point;
                                    }
                                    else if (item.Type == 6)
                                    {
                                        high_point = item.Point;
                                    }
                                    else if (item.Type == 7)
                                    {
                                        high_day = item.Duration;
                                    }
                                }
                            }

                            // Only point, sceen_day and high_day get text here; high_point and
                            // screen_point go only to UpdateData.
                            tv_vip_point.Text = point.ToString();
                            tv_screen_days.Text = sceen_day.ToString();
                            tv_high_day.Text = high_day.ToString();

                            // The panel is chosen before the user record is saved, so the screen
                            // already shows the new level while UpdateData runs with the same
                            // values.
                            SetVipInfo(monthlyLevel, duration);

                            //保存用户数据
                            await UserManager.Instance.UpdateData(id, 1, avatar, name, pid, monthlyLevel, point, duration, residualPoint, high_point, screen_point, sceen_day, high_day);

                        }
                    }
                });

            });

        }


        /// <summary>
        /// Makes exactly one of gd_gold, gd_diamond, gd_screen and gd_normal visible by matching
        /// monthlyLevel against the Contants levels. The other three are set to Hidden rather than
        /// Collapsed, so they keep their layout space. For the gold level with duration 30, the
        /// label reads "黄金会员 / 30天". A level that matches none of the three constants shows
        /// gd_normal, whose text is left unchanged.
        /// </summary>
        private void SetVipInfo(int monthlyLevel, int duration)
        {
            if (monthlyLevel == Contants.VipLevelGold)
            {
                gd_gold.Visibility = System.Windows.Visibility.Visible;
                gd_diamond.Visibility = System.Windows.Visibility.Hidden;
                gd_screen.Visibility = System.Windows.Visibility.Hidden;
                gd_normal.Visibility = System.Windows.Visibility.Hidden;
                tv_gold.Text = "黄金会员 / " + duration.ToString() + "天";
            }
            else if (monthlyLevel == Contants.VipLevelDiamond)
            {
                gd_gold.Visibility = System.Windows.Visibility.Hidden;
                gd_diamond.Visibility = System.Windows.Visibility.Visible;
                gd_screen.Visibility = System.Windows.Visibility.Hidden;
                gd_normal.Visibility = System.Windows.Visibility.Hidden;
                tv_diamond.Text = "钻石会员 / " + duration.ToString() + "天";
            }
            else if (monthlyLevel == Contants.VipLevelScreen)
            {
                gd_gold.Visibility = System.Windows.Visibility.Hidden;
                gd_diamond.Visibility = System.Windows.Visibility.Hidden;
                gd_screen.Visibility = System.Windows.Visibility.Visible;
                gd_normal.Visibility = System.Windows.Visibility.Hidden;
                tv_screen.Text = "屏幕会员 / " + duration.ToString() + "天";
            }
            else
            {
                gd_gold.Visibility = System.Windows.Visibility.Hidden;
                gd_diamond.Visibility = System.Windows.Visibility.Hidden;
                gd_screen.Visibility = System.Windows.Visibility.Hidden;
                gd_normal.Visibility = System.Windows.Visibility.Visible;
            }

        }


        /// <summary>
        /// Each of these Border handlers opens its window with ShowDialog, which is modal and
        /// returns only after that window closes.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //消费明细
            new ConsumptionDetailsWindow().ShowDialog();

        }

        private void Border_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //邮寄地址
            new PostageWindow().ShowDialog();
        }

        /// <summary>
        /// CooperationWindow receives the string "1" as its constructor argument.
        /// </summary>
        private void Border_MouseLeftButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //合作
            new CooperationWindow("1").ShowDialog();
           
        }

        private void Border_MouseLeftButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //客服
            new CustomerServiceWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_4(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //分享
            new ShareCodeWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_5(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //充值记录
            new RechargeRecordWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_6(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //反馈
            new FeedbackWindow().ShowDialog();
        }

        /// <summary>
        /// Guards on studyCode because it is null until GetUserInfo succeeds; in that case a toast
        /// asks the user to fetch the info again and the clipboard is left untouched.
        /// </summary>
        private void Border_MouseLeftButtonDown_7(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //复制id
            if (string.IsNullOrEmpty(studyCode))
            {
                OftenUtils.ShowToast("id为空，请重新获取用户信息");
                return;
            }
            ClipboardUtils.TrySetClipboardText(studyCode);
            OftenUtils.ShowToast("复制成功");


        }

        private void Border_MouseLeftButtonDown_8(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //历史记录
            new MineHistoryWindow().ShowDialog();
        }

        /// <summary>
        /// Every Grid_MouseLeftButtonDown handler from here through _6 builds the same EventMain,
        /// with IsSend true and MainType 4, and publishes it on SimpleEventBus. The response
        /// therefore comes from whatever subscribes to that event, not from this control.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            //转到vip
            EventMain eventMain = new EventMain();
            eventMain.IsSend= true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
           

        }

        /// <summary>
        /// Publishes the same event as Grid_MouseLeftButtonDown; a change to the event's fields has
        /// to be repeated in each of these handlers to keep them in step.
        /// </summary>
        private void Grid_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
        }

        private void Grid_MouseLeftButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);

        }

        private void Grid_MouseLeftButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
        }

        private void Grid_MouseLeftButtonDown_4(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
        }

        private void Grid_MouseLeftButtonDown_5(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
        }

        private void Grid_MouseLeftButtonDown_6(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //转到vip

            EventMain eventMain = new EventMain();
            eventMain.IsSend = true;
            eventMain.MainType = 4;
            SimpleEventBus.Publish(eventMain);
        }


        /// <summary>
        /// 更新底部效果
        /// </summary>
        /// <param name="isOpen"></param>
        private void setPointView(bool isOpen)
        {
            // fielPath picks the arrow image from the image folder under
            // AppDomain.CurrentDomain.BaseDirectory: the expanded state uses mine_expand_false.png
            // and the collapsed state uses mine_expand_true.png.
            string fielPath = "";
            if (isOpen)
            {
                //展开
                gdExpand4.Visibility = System.Windows.Visibility.Visible;
                igExpand.Source = OftenUtils.GetImgBitmap("");
                fielPath = AppDomain.CurrentDomain.BaseDirectory + "/image/mine_expand_false.png";
            }
            else
            {
                //不展开
                gdExpand4.Visibility = System.Windows.Visibility.Hidden;
                igExpand.Source = OftenUtils.GetImgBitmap("");
                fielPath = AppDomain.CurrentDomain.BaseDirectory + "/image/mine_expand_true.png";
            }
            // The image is loaded from the chosen path after both branches. isExpand is written
            // last, so it matches the panel state that was just applied.
            igExpand.Source = OftenUtils.GetImgBitmap(fielPath);
            this.isExpand = isOpen;
        }


        /// <summary>
        /// With isExpand true it calls setPointView(false), otherwise setPointView(true), so each
        /// click alternates the panel between open and closed.
        /// </summary>
        private void Grid_MouseLeftButtonDown_7(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //改变底部积分显示
            if (isExpand)
            {
                setPointView(false);
            }
            else
            {
                setPointView(true);
            }

        }
    }
}
