/*
 * Runs end-to-end tests of the GM order list over HTTP. Each test writes GM_Pay, Game_Area and
 * PayPlat rows straight to the database and logs a fresh GM in through the login page. It then
 * pulls order numbers and labels out of the returned HTML with regular expressions. The tests
 * cover which orders are listed, paging by twenty, the search filters and the link that sets an
 * order back to unsent. The client keeps cookies, so Site.Login must run before later Get or Post
 * calls can see the list.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// Payment.aspx: a GM's paid orders whose send failed.
    /// </summary>
    public class PaymentTests
    {
        const string Page = "/5/DaltaFen/User/Payment.aspx";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own cookie jar and
        /// login.
        /// </summary>
        readonly HttpClient client = Site.Client();
        /// <summary>
        /// A fresh GM for each instance keeps rows written by other tests out of the list.
        /// </summary>
        readonly int gm = Site.Gm();

        /// <summary>
        /// The defaults make a listed order: Status 1, not hidden and IsSend 2; tests change one of
        /// these to make an order that must be left out.
        /// </summary>
        static string Order(int gm, int area, int plat, string gameUser = "u", string payTime = "2026-01-01", int status = 1, int hidden = 0, int send = 2)
        {
            // The P prefix is what the pattern in Listed looks for.
            string num = "P" + Site.Unique();
            Site.Sql($@"insert into GM_Pay (PaymentNum, GMID, AreaID, GameUser, PayPlatID, Money, PayTime, Status, IsHidden, IsSend)
                values ('{num}', {gm}, {area}, '{gameUser}', {plat}, 10, '{payTime}', {status}, {hidden}, {send})");
            return num;
        }

        static int Area(int gm) => Site.Id($"insert into Game_Area (AreaName, GMID, gID) values ('area{Site.Unique()}', {gm}, 0) returning AreaID");

        /// <summary>
        /// Site.Gm sets a GM's user group to its own UserID, so Plat(gm) is offered to that GM and
        /// Plat(gm + 100000) is not.
        /// </summary>
        static int Plat(int group) => Site.Id($"insert into PayPlat (PayPlatName, MD5Key, GroupID) values ('plat{Site.Unique()}', 'k', {group}) returning PayPlatID");

        /// <summary>
        /// Returns order numbers in page order from the move-back links, so the assertions also
        /// check sort order.
        /// </summary>
        static string[] Listed(string page) => Regex.Matches(page, @"href=""\?paymentNum=(P\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Returns the text of the element with the given id, or an empty string if there is none.
        /// </summary>
        static string Label(string page, string id) => Regex.Match(page, $"id=\"{id}\">([^<]*)<").Groups[1].Value;

        [Fact]
        public void LogInShowsOnlyOwnPaidUnhiddenOrdersWhoseSendFailed()
        {
            int area = Area(gm), plat = Plat(gm), otherPlat = Plat(gm + 100000);
            string shown = Order(gm, area, plat, "alice");
            // The orders for another GM, and those that are hidden, unpaid or have IsSend 1, must
            // all be left out, leaving only alice's order.
            Order(gm + 100000, area, plat);
            Order(gm, area, plat, hidden: 1);
            Order(gm, area, plat, status: 0);
            Order(gm, area, plat, send: 1);

            // Login opens the list, is sent to the login form and posts it; the redirect back ends
            // on the list, which is what comes back here.
            string page = Site.Login(client, gm);

            Assert.Equal(new[] { shown }, Listed(page));
            Assert.Contains("<td>alice</td>", page);
            Assert.Contains("网银支付", page);
            Assert.Contains("成功|发送失败|未改库", page);
            // A single order gives a total of 1 and one page.
            Assert.Equal("1", Label(page, "Allnum"));
            Assert.Equal("1", Label(page, "PageSize"));
            // The area and the GM's own platform appear as filter options, but the other group's
            // platform does not.
            Assert.Contains($"value=\"{area}\"", page);
            Assert.Contains($"value=\"{plat}\"", page);
            Assert.DoesNotContain($"value=\"{otherPlat}\"", page);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // A wrong password keeps the client on the login page with its error message.
            string page = Site.Login(client, gm, "wrong");

            Assert.Contains("用户名或密码错误！", page);
            // The client is still anonymous, so requesting the list ends on the login form.
            Assert.Contains("LoginButton", Site.Get(client, Page));
        }

        [Fact]
        public void PagesShowTwentyOrdersEach()
        {
            int area = Area(gm), plat = Plat(gm);
            // 21 orders make two pages of 20: the first page is full and the second holds one
            // order.
            for (int i = 0; i < 21; i++) Order(gm, area, plat);
            Site.Login(client, gm);

            // Currentpage=0 still shows the first page.
            string first = Site.Get(client, Page + "?Currentpage=0");
            // Picking page 2 in DropDownList1 posts back with __EVENTTARGET naming that control,
            // as an ASP.NET auto-postback does.
            string second = Post(first, "__EVENTTARGET", "DropDownList1", "DropDownList1", "2");

            Assert.Equal(20, Listed(first).Length);
            Assert.Equal("2", Label(first, "PageSize"));
            // The next-page link carries Currentpage=2, so the links number pages from 1.
            Assert.Contains("<a href=?Currentpage=2>下一页</a>", first);
            Assert.Single(Listed(second));
            Assert.Equal("2", Label(second, "Nowpage"));
            // Posting the drop-down and following the link must both reach the same page.
            Assert.Equal(Listed(second), Listed(Site.Get(client, Page + "?Currentpage=2")));
        }

        /// <summary>
        /// Posts the form of the given page back to the list, keeping its hidden fields.
        /// </summary>
        string Post(string page, params string[] fields) => Site.Post(client, Page, page, fields);

        /// <summary>
        /// The defaults are the unfiltered form values: area and platform 0, with empty text and
        /// dates.
        /// </summary>
        string Search(string area = "0", string gameUser = "", string plat = "0", string start = "", string end = "")
        {
            string page = Site.Get(client, Page);
            return Post(page, "Area", area, "GameNum", gameUser, "payPlat", plat, "startDate", start, "endDate", end, "search", "搜索");
        }

        [Fact]
        public void SearchFiltersByEachFieldAndTogether()
        {
            // The three pay times increase from a to c, so every matching result lists c before b
            // before a.
            int area1 = Area(gm), area2 = Area(gm), plat1 = Plat(gm), plat2 = Plat(gm);
            string a = Order(gm, area1, plat1, "alice", "2026-03-01 10:00");
            string b = Order(gm, area2, plat1, "bob", "2026-03-05 10:00");
            string c = Order(gm, area1, plat2, "bob", "2026-03-09 10:00");
            Site.Login(client, gm);

            Assert.Equal(new[] { c, a }, Listed(Search(area: area1.ToString())));
            Assert.Equal(new[] { c, b }, Listed(Search(gameUser: "bob")));
            Assert.Equal(new[] { c }, Listed(Search(plat: plat2.ToString())));
            // A start date keeps orders on or after it, and an end date keeps orders before it.
            Assert.Equal(new[] { c, b }, Listed(Search(start: "2026-03-02")));
            Assert.Equal(new[] { b, a }, Listed(Search(end: "2026-03-06")));
            Assert.Equal(new[] { b }, Listed(Search(start: "2026-03-02", end: "2026-03-06")));
            Assert.Equal(new[] { c }, Listed(Search(area1.ToString(), "bob", plat2.ToString(), "2026-03-02", "2026-03-10")));
            // When the start is after the end, the page shows a warning and ignores both dates, so
            // all three orders are listed.
            string wrongDates = Search(start: "2026-03-06", end: "2026-03-02");
            Assert.Contains("开始时间大于结束时间", wrongDates);
            Assert.Equal(new[] { c, b, a }, Listed(wrongDates));
        }

        [Fact]
        public void MoveBackSetsOrderToNotSent()
        {
            int area = Area(gm), plat = Plat(gm);
            // The others order belongs to another GM, so its link must not change it.
            string num = Order(gm, area, plat), others = Order(gm + 100000, area, plat);
            Site.Login(client, gm);

            // Opening the list with paymentNum sets that order's IsSend to 0, after which it no
            // longer qualifies for the list.
            string page = Site.Get(client, Page + "?paymentNum=" + num);

            Assert.Contains("转入未发送订单成功！", page);
            Assert.Empty(Listed(page));
            Assert.Equal(0, Site.Id($"select IsSend from GM_Pay where PaymentNum = '{num}'"));
            Assert.DoesNotContain("转入未发送订单成功！", Site.Get(client, Page + "?paymentNum=" + others));
            // The other GM's order keeps IsSend 2 and brings no success message.
            Assert.Equal(2, Site.Id($"select IsSend from GM_Pay where PaymentNum = '{others}'"));
        }
    }
}
