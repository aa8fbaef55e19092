/*
 * Holds one UserInfo row, where UserPwd holds the lowercase MD5 hex that CheckLogin compares.
 */
namespace EvreTix.Model
{
    /// <summary>
    /// 用户（GM），表 UserInfo
    /// </summary>
    public class M_UserInfo
    {
        public int UserID { get; set; }
        public string UserName { get; set; } = "";
        public string UserPwd { get; set; } = "";
        public int GroupID { get; set; }
    }
}
