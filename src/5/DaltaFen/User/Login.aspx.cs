/*
 * Checks the submitted name and password against UserInfo and, on a match, issues a session-only
 * Forms ticket and redirects back.
 */
using System;
using System.Web.Security;
using EvreTix.BLL;

namespace EvreTix.WebSite.User
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Login_Click(object sender, EventArgs e)
        {
            if (new B_User().CheckLogin(UserName.Text.Trim(), Password.Text))
            {
                // The trimmed name becomes the ticket name that B_User.GetLogin looks up, while
                // the password is checked untrimmed.
                FormsAuthentication.RedirectFromLoginPage(UserName.Text.Trim(), false);
            }
            else
            {
                Msg.Text = "用户名或密码错误！";
            }
        }
    }
}
