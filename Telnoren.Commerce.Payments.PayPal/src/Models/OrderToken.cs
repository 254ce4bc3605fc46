using System;

namespace Telnoren.Commerce.Payments.PayPal.Models
{
    /// <summary>
    /// 每次多笔消费对应的OrderToken表,为保存和检索进度状态而创建.( 每次 多笔消费 需要掉用2次paypal的服务 )
    /// </summary>
    public class OrderToken
    {
        /// <summary>
        /// 本系统中的每笔交易对应的订单编号
        /// </summary>
        public int OrderId { get; set; }

        /// <summary>
        /// Return TimeStamp in Coordinated Universal Time format,指在调用 PreApproval 服务时 ApprovalKey及时间戳对应的时间
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Return  Correlation for th Call PreApproval 记录相关性
        /// </summary>
        public string Correlation { get; set; }

        /// <summary>
        /// Return Build for the Call PreApproval
        /// </summary>
        public string Build { get; set; }

        /// <summary>
        /// paykey of the Orignal FastPurchase
        /// </summary>
        public string PayKey { get; set; }

        /// <summary>
        /// 唯一标识一次支付过程的凭据
        /// </summary>
        public Guid OrderTraceToken { get; set; }

        /// <summary>
        /// 若为AdaptivePay,则该值为CreateTime,即创建OrderToken时的时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 表明执行进度 --0:当前有无效错误;1:Defalut;2:AdaptivePaySuccess;3:GetAdaptivePayStatusSuccess;4:GetAdaptivePaymentDetailsSuccess;
        /// </summary>
        public byte ExecStatus { get; set; }
    }
}
