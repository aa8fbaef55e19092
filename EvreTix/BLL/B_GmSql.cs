/*
 * Queues a game SQL statement by inserting an M_GmSql row, leaving ID to the database and
 * returning the row count.
 */
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_GmSql
    {
        /// <summary>
        /// 加入待执行的游戏 SQL
        /// </summary>
        public int GetInsert(M_GmSql model)
        {
            return SqlHelper.Insert("GmSql", "ID", model);
        }
    }
}
