/*
 * Handles GM login through Forms authentication. CheckLogin compares a name and the MD5 of a
 * password with UserInfo, and CheckIsLogin sends anonymous requests to the login page. GetLogin
 * loads the user whose UserName equals the ticket name that Login.aspx issues.
 */
using System.Web;
using System.Web.Security;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_User
    {
        /// <summary>
        /// 未登录时结束请求并转到登录页（Forms 验证的 loginUrl），登录后返回原页
        /// </summary>
        public void CheckIsLogin()
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                // The true argument ends the response after the redirect, so code after
                // CheckIsLogin does not run for anonymous requests.
                HttpContext.Current.Response.Redirect(FormsAuthentication.LoginUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl), true);
            }
        }
        /// <summary>
        /// 用户名与密码（存 MD5）是否相符
        /// </summary>
        public bool CheckLogin(string userName, string password)
        {
            // UserPwd must hold the lowercase hex digest that StringHelper.MD5 produces, and any
            // count above zero counts as a match.
            return DataConverter.CLng(SqlHelper.ExecuteScalar("select count(*) from UserInfo where UserName=@p0 and UserPwd=@p1", userName, StringHelper.MD5(password))) > 0;
        }
        /// <summary>
        /// 当前登录的用户
        /// </summary>
        public M_UserInfo GetLogin()
        {
            // A name with no matching row gives an empty model with UserID 0.
            return SqlHelper.GetModel<M_UserInfo>("select * from UserInfo where UserName=@p0", HttpContext.Current.User.Identity.Name);
        }
        public M_UserInfo GetUserByUserID(int userID)
        {
            return SqlHelper.GetModel<M_UserInfo>("select * from UserInfo where UserID=@p0", userID);
        }
    }
}
