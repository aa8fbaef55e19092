/*
 * Reads payment platforms from PayPlat, either all platforms for a user group in PayPlatID order
 * or a single platform as an M_PayPlat model.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_PayPlat
    {
        /// <summary>
        /// 用户组可用的支付平台
        /// </summary>
        public DataTable GetPayPlatByGroup(int groupID)
        {
            return SqlHelper.ExecuteTable("select * from PayPlat where GroupID=@p0 order by PayPlatID", groupID);
        }
        public M_PayPlat GetPayPlatByid(int payPlatID)
        {
            // An unknown id gives an empty model with PayPlatID 0 and an empty MD5Key.
            return SqlHelper.GetModel<M_PayPlat>("select * from PayPlat where PayPlatID=@p0", payPlatID);
        }
    }
}
