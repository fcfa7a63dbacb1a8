/*
 * Shows a payment QR code for an existing order. The constructor picks WeChat or Alipay by
 * buyType, sets the prompt text and starts the matching async request. That request fetches a code
 * URL for orderNo and renders it into the code image. Failures surface only as toasts, and the
 * window stays open with an empty image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest
{
    /// <summary>
    /// PayCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayCodeWindow : Window
    {
        private string orderNo;
        /// <summary>
        /// buyType 1 selects WeChat and 2 selects Alipay; any other value leaves the prompt and the
        /// image untouched. The request methods are async void, so the constructor returns before
        /// the QR code arrives, and the image is filled in later on the UI thread.
        /// </summary>
        public PayCodeWindow(string orderNo,int buyType)
        {
            InitializeComponent();
            this.orderNo = orderNo;
            if (buyType == 1)
            {
                desc.Text = "请打开微信扫码支付";
                wechatPayCode();
            }
            else if (buyType == 2)
            {
                desc.Text = "请打开支付宝扫码支付";
                aliPayCode();
            }
        }

        //微信
        private async void wechatPayCode()
        {
            Dictionary<String, String> mapArgs = new Dictionary<string, string>();
            mapArgs.Add("orderNo",orderNo);
            // The order number is the only query argument sent with the request.
            BaseResponse<String> response = await HttpUtils.BaseGetAsync<String>(HttpUrl.WechatPay, mapArgs, true, 30);
            // A null response and a successful response with an empty URL both get the same
            // maintenance toast, while a failed response shows the server's own message.
            if (response != null)
            {
                if (response.IsSucceed)
                {
                    String codeUrl = response.Result;
                    if (!String.IsNullOrEmpty(codeUrl))
                    {
                        code.Source = OftenUtils.CreateQRCode(codeUrl);
                    }
                    else
                    {
                        OftenUtils.ShowToast("该支付方式维护中，请用更换支付方式");
                    }
                }
                else
                {
                    OftenUtils.ShowToast(response.Message);
                }

            }
            else
            {
                OftenUtils.ShowToast("该支付方式维护中，请用更换支付方式");
            }
        }

        //支付宝
        private async void aliPayCode()
        {
            Dictionary<String, String> mapArgs = new Dictionary<string, string>();
            mapArgs.Add("orderNo", orderNo);
            // Same flow as the WeChat request, differing only in the endpoint.
            BaseResponse<String> response = await HttpUtils.BaseGetAsync<String>(HttpUrl.AliPay, mapArgs, true, 30);
            if (response != null)
            {
                if (response.IsSucceed)
                {
                    String codeUrl = response.Result;
                    if (!String.IsNullOrEmpty(codeUrl))
                    {
                        code.Source = OftenUtils.CreateQRCode(codeUrl);
                    }
                    else
                    {
                        OftenUtils.ShowToast("该支付方式维护中，请用更换支付方式");
                    }
                }
                else
                {
                    OftenUtils.ShowToast(response.Message);
                }

            }
            else
            {
                OftenUtils.ShowToast("该支付方式维护中，请用更换支付方式");
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
    

}
