/*
 * Loads Payment rows by payment number into M_Payment, deletes them by PaymentID and writes them
 * back whole.
 */
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Payment
    {
        /// <summary>
        /// 按支付编号取支付信息
        /// </summary>
        public M_Payment GetPaymentByName(string paymentNum)
        {
            return SqlHelper.GetModel<M_Payment>("select * from Payment where PaymentNum=@p0", paymentNum);
        }
        public int Del(int paymentID)
        {
            return SqlHelper.ExecuteSql("delete from Payment where PaymentID=@p0", paymentID);
        }
        public int Update(M_Payment model)
        {
            // Every property except PaymentID is written back, so any property left at its default
            // overwrites the stored value.
            return SqlHelper.Update("Payment", "PaymentID", model);
        }
    }
}
