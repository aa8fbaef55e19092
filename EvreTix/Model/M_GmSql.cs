/*
 * Holds one GmSql row; in the tests ExecuteGid holds an area id and new rows have IsExecute 0.
 */
namespace EvreTix.Model
{
    /// <summary>
    /// 待执行的游戏 SQL，表 GmSql
    /// </summary>
    public class M_GmSql
    {
        public int ID { get; set; }
        public int ExecuteGid { get; set; }
        public string ExecuteSql { get; set; } = "";
        public int IsExecute { get; set; }
    }
}
