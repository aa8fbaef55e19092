/*
 * Holds one Payment row, tied to its GM_Pay order by PaymentNum; a NULL SuccessTime stays
 * DateTime.MinValue.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>
    /// 支付信息，表 Payment
    /// </summary>
    public class M_Payment
    {
        public int PaymentID { get; set; }
        public string PaymentNum { get; set; } = "";
        public int Status { get; set; }
        public string PlatformInfo { get; set; } = "";
        public DateTime SuccessTime { get; set; }
    }
}
