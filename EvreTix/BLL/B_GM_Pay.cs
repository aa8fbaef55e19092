/*
 * Reads and writes GM_Pay order rows through SqlHelper, which opens a new connection for each
 * call. It offers lists filtered by caller text, lookup by payment number, insert or update chosen
 * by PayID, delete, and two per-GM, per-area counts of orders with Status 1.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_GM_Pay
    {
        /// <summary>
        /// 订单列表，where 以 " where " 开头
        /// </summary>
        public DataTable SelectOrder(string where)
        {
            return SqlHelper.ExecuteTable("select * from GM_Pay" + where + " order by PayID desc");
        }
        public DataTable Select_Where(string where, string fields, string order)
        {
            // The word where is added here, so the where argument must not be empty; an empty
            // order leaves out the order by clause, and fields is used as the select list as
            // written.
            return SqlHelper.ExecuteTable("select " + fields + " from GM_Pay where " + where + (order != "" ? " order by " + order : ""));
        }
        /// <summary>
        /// 按支付编号取订单
        /// </summary>
        public M_GM_Pay GetPayBypmn(string paymentNum)
        {
            // If no row matches, GetModel returns a new M_GM_Pay with PayID 0, so passing that
            // model to InsertUpdate would insert a row.
            return SqlHelper.GetModel<M_GM_Pay>("select * from GM_Pay where PaymentNum=@p0", paymentNum);
        }
        /// <summary>
        /// PayID 为 0 时插入，否则更新
        /// </summary>
        public int InsertUpdate(M_GM_Pay model)
        {
            // Both branches return the affected row count from ExecuteSql, not the new PayID.
            return model.PayID == 0 ? SqlHelper.Insert("GM_Pay", "PayID", model) : SqlHelper.Update("GM_Pay", "PayID", model);
        }
        public int GetDelete(int payID)
        {
            return SqlHelper.ExecuteSql("delete from GM_Pay where PayID=@p0", payID);
        }
        /// <summary>
        /// GM 该分区已隐藏的成功订单数
        /// </summary>
        public int isHidden(int GMID, int areaID)
        {
            // Counts the subset of success()'s rows that also have IsHidden=1.
            return DataConverter.CLng(SqlHelper.ExecuteScalar("select count(*) from GM_Pay where IsHidden=1 and Status=1 and GMID=@p0 and AreaID=@p1", GMID, areaID));
        }
        /// <summary>
        /// GM 该分区的成功订单数
        /// </summary>
        public int success(int GMID, int areaID)
        {
            return DataConverter.CLng(SqlHelper.ExecuteScalar("select count(*) from GM_Pay where Status=1 and GMID=@p0 and AreaID=@p1", GMID, areaID));
        }
    }
}
