/*
 * Lists the logged-in user's payment orders that have Status 1, IsHidden 0 and IsSend 2, lets the
 * user narrow them by area, game account, payment platform and pay time, and shows them in gvCard
 * at twenty rows per page. Page_Load checks the login and stores the user in mu, and search_Click
 * and SendTo both use mu to limit their queries and updates to that user's own orders. On first
 * load the page may reset one order's IsSend to 0 through the paymentNum query value. It then
 * fills the platform and area lists, each with a "0" entry meaning all, and binds the unfiltered
 * orders. Bind builds the paging links, and GetResult and GetCardNum turn raw row values into
 * display text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using System.Data.SqlClient;
using EvreTix.BLL;
using EvreTix.Model;

namespace EvreTix.WebSite.User
{
    public partial class Payment : System.Web.UI.Page
    {
        /// <summary>
        /// Shared order-data object that both Page_Load and search_Click query with a where clause.
        /// </summary>
        B_GM_Pay bll = new B_GM_Pay();
        public string areaName = "";
        /// <summary>
        /// Replaced on every request in Page_Load, which runs before the click handlers, so
        /// search_Click and SendTo always see the current login.
        /// </summary>
        M_UserInfo mu = new M_UserInfo();
        protected void Page_Load(object sender, EventArgs e)
        {
            B_User buser = new B_User();
            // The login check has to run before GetLogin so that mu holds a real user.
            buser.CheckIsLogin();
            mu = buser.GetLogin();
            if (!Page.IsPostBack)
            {
//同步转账信息

                if (Request.QueryString["paymentNum"] != null && Request.QueryString["paymentNum"] != "")
                {
                    // This runs before the list is queried, so the order it moves to IsSend 0 no
                    // longer matches the IsSend=2 filter and is already gone from the list shown
                    // below.
                    SendTo(Request.QueryString["paymentNum"]);
                }








                B_Game_Area barea = new B_Game_Area();
                // Uses the same base filter that search_Click starts from, so the first view
                // equals a search with no options set.
                DataTable dt = bll.SelectOrder(" where GMID=" + mu.UserID + " and Status=1 and IsHidden=0 and IsSend =2");
                // The user's group decides which payment platforms are offered.
                int groupid = buser.GetUserByUserID(mu.UserID).GroupID;
                B_PayPlat bplat = new B_PayPlat();
                payPlat.DataSource = bplat.GetPayPlatByGroup(groupid);
                payPlat.DataBind();
                // The entry is added after DataBind, so it sits last in the list, and search_Click
                // reads the value "0" as no platform filter.
                payPlat.Items.Add(new ListItem("所有支付方式", "0", true));
                payPlat.SelectedValue = "0";
                DataTable areas=barea.searchAreaByGMID(mu.UserID);
                // When the user has no areas, the Area list is left unbound and search_Click adds
                // no area condition.
                if (areas != null && areas.Rows.Count > 0)
                {
                    Area.DataSource = areas;
                    Area.DataBind();
                    Area.Items.Add(new ListItem("所有分区", "0", true));
                    Area.SelectedValue = "0";
                }
                if (dt != null)
                {
                    Bind(dt);
                }
                // This selects the page number that a paging link or a page redirect passed in,
                // after Bind has already added the page numbers.
                if (Request.QueryString["Currentpage"] != null)
                {
                    DropDownList1.SelectedValue = Request.QueryString["Currentpage"];

                }
            }
        }
        protected void search_Click(object sender, EventArgs e)
        {
            // Each filter set by the user appends one more and-condition to this base clause.
            string where = " where GMID=" + mu.UserID + " and Status=1 and IsHidden=0 and IsSend =2";
         
            // Numeric filters go through DataConverter.CLng before they are concatenated, and the
            // game account text has its single quotes doubled.
            if (Area.SelectedValue != null && Area.SelectedValue != "0")
            {
                where += " and AreaID=" + DataConverter.CLng(Area.SelectedValue);
            }
            if (GameNum.Text.Trim() != "")
            {
                where += " and GameUser='" + GameNum.Text.Trim().Replace("'", "''") + "'";
            }
            if (payPlat.SelectedValue != null && payPlat.SelectedValue != "0")
            {
                where += " and PayPlatID=" + DataConverter.CLng(payPlat.SelectedValue);
            }
            // There are three date cases: both dates, only a start or only an end, and with
            // neither date no time condition is added. Convert.ToDateTime throws FormatException
            // on text it can't parse, and that exception is not caught here.
            if (startDate.Text.Trim() != "" && endDate.Text.Trim() != "")
            {
                if (Convert.ToDateTime(startDate.Text) <= Convert.ToDateTime(endDate.Text))
                {
                    where += " and PayTime >='" + Convert.ToDateTime(startDate.Text) + "' and PayTime<='" + Convert.ToDateTime(endDate.Text) + "'";
                }
                else
                {
                    // After this alert the query still runs, with no date condition at all.
                    Response.Write("<script>alert('开始时间大于结束时间,请重新输入时间！');</script>");
                }
            }
            else if (startDate.Text.Trim() != "" && endDate.Text.Trim() == "")
            {
                where += " and PayTime >='" + Convert.ToDateTime(startDate.Text) + "'";
            }
            else if (startDate.Text.Trim() == "" && endDate.Text.Trim() != "")
            {
                where += " and PayTime<='" + Convert.ToDateTime(endDate.Text) + "'";
            }

            DataTable dt = bll.SelectOrder(where);
            if (dt != null)
            {
                Bind(dt);
            }
        }
        /// <summary>
        /// The page number comes from the posted DropDownList1 value on postbacks and otherwise
        /// from the query string. Convert.ToInt32 of a missing value gives 0, which is then clamped
        /// to 1.
        /// </summary>
        private void Bind(System.Data.DataTable dt)
        {
            int CurrentPage;
            if (Request.Form["DropDownList1"] != null)
            {
                CurrentPage = Convert.ToInt32(Request.Form["DropDownList1"]);
            }
            else
            {
                CurrentPage = Convert.ToInt32(Request.QueryString["CurrentPage"]);
            }
            if (CurrentPage <= 0)CurrentPage = 1;
            System.Web.UI.WebControls.PagedDataSource pds = new System.Web.UI.WebControls.PagedDataSource();
            pds.DataSource = dt.DefaultView;
            pds.AllowPaging = true;
            pds.PageSize = 20;
            // PagedDataSource counts pages from zero, while the page numbers on screen count from
            // one.
            pds.CurrentPageIndex = CurrentPage - 1;
            gvCard.DataSource = pds;
            gvCard.DataBind();
            // This shows the row count across all pages, not just the current page.
            Allnum.Text = dt.DefaultView.Count.ToString();
            int pageCount = pds.PageCount;
            int UpPage = CurrentPage - 1;
            int Nextpage = CurrentPage + 1;
            // For example, with 45 rows PageCount is 3: on page 3 the next link stays at 3 and is
            // disabled, while the previous link points to 2.
            if (pageCount <= CurrentPage)
            {
                Nextpage = pageCount;
                Downpage.Enabled = false;
            }
            else
            {
                Downpage.Enabled = true;
            }
            if (UpPage <= 0)
            {
                UpPage = 0;
                // this.Nextpage is the control that carries the previous-page link, not the local
                // int Nextpage, which holds the next page number.
                this.Nextpage.Enabled = false;
            }
            else
            {
                this.Nextpage.Enabled = true;
            }
            // Currentpage=0 becomes page 1 through the clamp above.
            Toppage.Text = "<a href=?Currentpage=0>首页</a>";
            this.Nextpage.Text = "<a href=?Currentpage=" + UpPage.ToString() + ">上一页</a>";
            Downpage.Text = "<a href=?Currentpage=" + Nextpage.ToString() + ">下一页</a>";
            Endpage.Text = "<a href=?Currentpage=" + pageCount.ToString() + ">尾页</a>";
            Nowpage.Text = CurrentPage.ToString();
            PageSize.Text = pageCount.ToString();
            pagess.Text = pds.PageSize.ToString();
            // Page numbers are added only on the first load, so on postbacks the list keeps its
            // earlier items even when a search changes the page count.
            if (!Page.IsPostBack)
            {
                for (int i = 1; i <= pageCount; i++)
                {
                    DropDownList1.Items.Add(i.ToString());
                }
            }
        }
        /// <summary>
        /// Builds the text "status|send|change" from the three codes. Any combination not listed
        /// returns an empty string, for example Status "0", IsSend "0" and IsChange "1", or any
        /// Status other than "0" or "1".
        /// </summary>
        public string GetResult(string Status,string IsSend,string IsChange)
        {
            string result ="";
                if (Status == "0")
                {
                    if (IsSend == "0")
                    {
                        if (IsChange == "0")
                        {
                            result = "失败|" + "未发送" + "|" + "未改库";
                        }
                    }
                    else if (IsSend == "1")
                    {
                        if (IsChange == "0")
                        {
                            result = "失败|" + "已发送" + "|" + "未改库";
                        }
                        else if (IsChange == "1")
                        {
                            result = "失败|" + "已发送" + "|" + "已改库";
                        }
                        else if (IsChange == "2")
                        {
                            result = "失败|" + "已发送" + "|" + "改库失败";
                        }
                    }
                    else if (IsSend == "2")
                    {
                        if (IsChange == "0")
                        {
                            result = "失败|" + "发送失败" + "|" + "未改库";
                        }
                        else if (IsChange == "1")
                        {
                            result = "失败|" + "发送失败" + "|" + "已改库";
                        }
                        else if (IsChange == "2")
                        {
                            result = "失败|" + "发送失败" + "|" + "改库失败";
                        }

                    }
                }
                else if (Status == "1")
                {
                    if (IsSend == "0")
                    {
                        if (IsChange == "0")
                        {
                            result = "成功|" + "未发送" + "|" + "未改库";
                        }

                    }
                    else if (IsSend == "1")
                    {
                        if (IsChange == "0")
                        {
                            result = "成功|" + "已发送" + "|" + "未改库";
                        }
                        else if (IsChange == "1")
                        {
                            result = "成功|" + "已发送" + "|" + "已改库";
                        }
                        else if (IsChange == "2")
                        {
                            result = "成功|" + "已发送" + "|" + "改库失败";
                        }

                    }
                    else if (IsSend == "2")
                    {
                        if (IsChange == "0")
                        {
                            result = "成功|" + "发送失败" + "|" + "未改库";
                        }
                        else if (IsChange == "1")
                        {
                            result = "成功|" + "发送失败" + "|" + "已改库";
                        }
                        else if (IsChange == "2")
                        {
                            result = "成功|" + "发送失败" + "|" + "改库失败";
                        }

                    }

                }
           return result;
        }
        public string GetCardNum(string cardNum)
        {
            string res = "";
            // A card number of exactly one space is shown as the online-banking text. Otherwise
            // each comma becomes a line break, so "A,B" becomes "A</br>B".
            if (cardNum == " ")
            {
                res = "网银支付";
            }
            else
            {
                res = cardNum.Replace(",", "</br>");
            }
            return res;
        }
        /// <summary>
        /// 将转账信息转出/同步库成功时调用
        /// </summary>
        /// <param name="paymentNum">支付编号</param>
        public void SendTo(string paymentNum)
        {
            B_GM_Pay bg = new B_GM_Pay();
            M_GM_Pay m = bg.GetPayBypmn(paymentNum);
            // An order that belongs to another GM is left unchanged, and no message is shown.
            if (m.GMID != mu.UserID) return;
            // With IsSend at 0 the order drops out of this page's IsSend=2 list.
            m.IsSend = 0;
            bg.InsertUpdate(m);
             Response.Write("<script>alert('转入未发送订单成功！');</script>");
        }
        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The redirect turns into a GET request with Currentpage, so Bind reads the page from
            // the query string. The search filters are not carried over, and the list shows
            // unfiltered orders again.
            Response.Redirect("Payment.aspx?Currentpage=" + this.DropDownList1.SelectedValue);
        }
    }
}
