/*
 * Holds one GM_Pay row for SqlHelper, which matches properties to columns by name and writes every
 * property except PayID.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>
    /// GM 的订单，表 GM_Pay
    /// </summary>
    public class M_GM_Pay
    {
        public int PayID { get; set; }
        /// <summary>
        /// Strings start empty, so an unset value is written as an empty string instead of NULL.
        /// </summary>
        public string PaymentNum { get; set; } = "";
        public int GMID { get; set; }
        public int AreaID { get; set; }
        public string GameUser { get; set; } = "";
        public int PayPlatID { get; set; }
        public double Money { get; set; }
        public int Points { get; set; }
        public DateTime PayTime { get; set; }
        public string CardNum { get; set; } = "";
        /// <summary>
        /// B_GM_Pay counts Status 1 as paid and IsHidden 1 as hidden.
        /// </summary>
        public int Status { get; set; }
        public int IsSend { get; set; }
        public int IsChange { get; set; }
        public int IsHidden { get; set; }
    }
}
