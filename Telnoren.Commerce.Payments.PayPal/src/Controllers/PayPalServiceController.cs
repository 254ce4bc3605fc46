using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Telnoren.Commerce.Payments.PayPal.Models;
using System.Data;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce.Contexts.Orders;
using Telnoren.Commerce.Payments.PayPal;

namespace Telnoren.Commerce.Payments.PayPal.Controllers
{
    /// <summary>
    /// No role is required here, unlike PayPalController, so PayPal and returning buyers can reach
    /// these actions.
    /// </summary>
    public class PayPalServiceController : Controller
    {
        /// <summary>
        /// 成功后调回的URL
        /// </summary>
        public ActionResult Return(Guid token)
        {
            // The token is not used; orders only change state in IPN.
            return RedirectToAction("Index", "Order");
        }

        /// <summary>
        /// 取消后调回的URL
        /// </summary>
        public ActionResult Cancel(string token)
        {
            return View();
        }


        #region IPN
        #region 定义变量
        private const string IPN_VALID = "VERIFIED";
        /// <summary>
        /// Settings are read on every access, so switching GoLive affects the next IPN without a
        /// restart.
        /// </summary>
        private string IPNMessageVerifyURL
        {
            get
            {
                Settings settings = Services.FindSettings();
                if (settings.GoLive)
                { return strIPNVerifyURL; }
                else
                    return strSandbox_IPNVerifyURL;
            }
        }

        private string strSandbox_IPNVerifyURL = PayPalEndpoints.Webscr(false);
        private string strIPNVerifyURL = PayPalEndpoints.Webscr(true);
        #endregion

        //IPN is a message service that notifies you of events related to payment transactions.In response to such events, 
        //PayPal sends an HTTP POST request (called the IPN message) to a listener program that you must create 
        //and specify in your PayPal account profile. 
        //Your IPN listener program must reply to the IPN message to acknowledge that you received it.
        //To accomplish this, your IPN listener program must do the following:
        //1.Listen for and accept the IPN message sent by PayPal.
        //2.Respond to the IPN message by sending back the 'cmd=_notify validate' variable to PayPal 
        //  without changing any of the IPN data. This message must be sent in its original form, in the same order using PayPal system variables 'cmd' and 'pay_key.' 
        //  See the next paragraph for variable syntax.
        //3.Record the 'status' variable.
        //At a minimum,your code must use the three variables you received from the original IPN message to formulate a string in 
        //the following manner and return this string to PayPal. This information must be returned unchanged from what was received:

        //Also,it is imperative that your code send back the entire message exactly as it was received.
        //"cmd=_notify-validate&pay_key=xxx&status=xxx"
        //In response, PayPal returns either 'VERIFIED' or 'INVALID.' 
        /// <summary>
        /// IPN处理的Controller
        /// 当paypal收到一次业务操作(款项支付等)时调用IPN服务，并传递参数给我们
        /// </summary>
        [HttpPost]
        public ActionResult IPN(Guid token)
        {
            // The message is written to disk before verification, so it is kept even if
            // verification fails or a later step throws.
            RecordIPNMessage(token); //记录IPN发送的消息
            string strPayKey = this.Request.Form["pay_key"]; //当前订单对应的Key
            string paymentstatus = this.Request.Form["status"];  //付款状态

            StringBuilder strRequestForm = new StringBuilder();
            // Keys are echoed in the order received. Values are encoded again because Request.Form
            // returns them decoded. Keys are not encoded.
            foreach (string strKey in this.Request.Form.AllKeys)
            {
                if (strRequestForm.Length > 0)
                {
                    strRequestForm.Append("&");
                }
                strRequestForm.AppendFormat("{0}={1}", strKey, HttpUtility.UrlEncode(this.Request.Form[strKey]));
            }
            // An empty form triggers no verification call and changes nothing.
            if (strRequestForm.Length > 0)
            {
                //Create a request using a URL that can receive a post. 
                strRequestForm.Append("&cmd=_notify-validate");
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(this.IPNMessageVerifyURL);
                //Set values for the request back
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] param = Encoding.UTF8.GetBytes(strRequestForm.ToString());
                // ContentLength is the UTF-8 byte count and must be set before the request stream
                // is opened.
                req.ContentLength = param.Length;
                //Write the request back IPN strictly does this 
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(param, 0, param.Length);
                }
                //Send the request to PayPal and get the response  
                string response = string.Empty;
                WebResponse resp = req.GetResponse();
                using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                {
                    response = reader.ReadToEnd();
                }
                //如果成功,则该单笔消费成功
                if (response == IPN_VALID)
                {
                    //PaymentStatus是一个 enum 类型,里面包含了很多的可选状态:COMPLETED; PROCESSED; PENDING;ERROR;FAILED;INVALID..
                    PaymentStatus status = (PaymentStatus)Enum.Parse(typeof(PaymentStatus), paymentstatus, true);
                    if (status == PaymentStatus.COMPLETED)
                    {
                        // Both the URL token and the posted pay_key must match the same row.
                        // Otherwise nothing is updated.
                        Payment_Paypal_OrderToken orderToken = Services.Current.DataContext.Payment_Paypal_OrderTokens.
                            Where(o => o.OrderTraceToken == token && o.PayKey == strPayKey).FirstOrDefault();
                        if (orderToken != null)
                        {
                            orderToken.ExecStatus = 2; //付款成功
                            // The token is committed before the order is touched, so it stays at 2
                            // even if the order update fails.
                            Services.Current.DataContext.SubmitChanges();

                            //改变订单状态
                            ServiceHost host = new ServiceHost();
                            IOrder order = host.QueryOrders().Where(o => o.Id == orderToken.OrderID).FirstOrDefault();
                            // Only PaymentPending orders advance, so a repeated IPN does not move
                            // an order that has already been advanced.
                            if (order != null && order.OrderStatus == OrderStatus.PaymentPending)
                            {
                                order.OrderStatus = OrderStatus.InProgress; //已支付
                                host.Put(order);
                            }
                        }
                    }
                }
            }
            return View();
        }

        #region 记录IPN服务提交的消息
        /// <summary>
        /// 记录IPN服务提交的消息
        /// </summary>
        /// <param name="orderTraceToken"></param>
        private void RecordIPNMessage(Guid orderTraceToken)
        {
            StringBuilder strMessage = new StringBuilder();
            foreach (string strKey in this.Request.Form.AllKeys)
            {
                // Raw decoded values are written, one key=value per line.
                strMessage.AppendFormat("{0}={1}\r\n", strKey, this.Request.Form[strKey]);
            }
            string strPath = Server.MapPath("~/Log/Payment/Paypal/IPN_Record");
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            // The file is named by the token and overwritten, so only the latest message for a
            // token is kept.
            using (StreamWriter sw = new StreamWriter(Path.Combine(strPath, orderTraceToken.ToString("N"))))
            {
                sw.Write(strMessage.ToString());
            }
        }
        #endregion

        #endregion
    }
}
