/*
 * Runs end-to-end tests of the payment platform's return page. Each test creates a PayPlat with a
 * fresh key, an area with its own Game row, and an order with its Payment row. It then calls the
 * return URL with an MD5 signature over the fields in a fixed order. The tests cover paid and
 * failed returns, rejected signatures, when an area's SQL is queued into GmSql, and when a new
 * order is marked hidden.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// User_Game_ReturnYwyqs.aspx: the payment platform's signed return.
    /// </summary>
    public class ReturnTests
    {
        readonly HttpClient client = Site.Client();
        /// <summary>
        /// A fresh key for each instance ties every signature to this test's platform.
        /// </summary>
        readonly string key = "key" + Site.Unique();
        readonly int plat;

        public ReturnTests()
        {
            // The platform name appears in the page and in PlatformInfo, as the assertions below
            // expect.
            plat = Site.Id($"insert into PayPlat (PayPlatName, MD5Key) values ('15173', '{key}') returning PayPlatID");
        }

        /// <summary>
        /// Each area gets its own Game row so the hiding tests can set Doff, and Sqlstr is the
        /// statement expected in GmSql.
        /// </summary>
        static int Area(int doff = 0, int condition = 0, int pointMax = 0, string rules = "")
        {
            int game = Site.Id($"insert into Game (GameName, Doff) values ('game', {doff}) returning gID");
            return Site.Id($@"insert into Game_Area (AreaName, GMID, gID, PointMax, Condition, Sqlstr, Rules)
                values ('area', {Site.Gm()}, {game}, {pointMax}, {condition}, 'update role set gold = gold + 1', '{rules}') returning AreaID");
        }

        /// <summary>An order as the site's pay page makes it, with its payment row; or, with status 1, one paid before.</summary>
        static string Order(int area, int points = 0, int status = 0, int hidden = 0, string payTime = "now() - interval '1 hour'")
        {
            string num = "R" + Site.Unique();
            Site.Sql($"insert into Payment (PaymentNum, Status) values ('{num}', {status})");
            // GMID and AreaID are copied from the area row so the order belongs to the area's GM,
            // while the platform id reaches the page through attach.
            Site.Sql($@"insert into GM_Pay (PaymentNum, GMID, AreaID, GameUser, PayPlatID, Money, Points, PayTime, Status, IsHidden)
                select '{num}', GMID, AreaID, 'player', 1, 100, {points}, {payTime}, {status}, {hidden} from Game_Area where AreaID = {area}");
            return num;
        }

        string Return(string num, int area, string result = "0", string fee = "100", string signKey = null)
        {
            // Joins the platform id, 7, the area id and 1 with a literal {payonleysplit}; the
            // doubled braces in the interpolated string give single braces.
            string attach = $"{plat}{{payonleysplit}}7{{payonleysplit}}{area}{{payonleysplit}}1";
            // The signed text is a subset of the query in a set order, ending with the key; with
            // result 0 it begins pay_result=0&bargainor_id=m1.
            string signed = $"pay_result={result}&bargainor_id=m1&sp_billno={num}&total_fee={fee}&attach={attach}&key={signKey ?? key}";
            // No lowercasing is applied here, so the signature is uppercase hex, unlike
            // StringHelper.MD5.
            string sign = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(signed))).Replace("-", "");
            // attach is escaped in the URL but signed unescaped.
            return Site.Get(client, $"/beijing/aspx/User_Game_ReturnYwyqs.aspx?pay_result={result}&transaction_id=t1&bargainor_id=m1&sp_billno={num}"
                + $"&pay_info=x&total_fee={fee}&attach={Uri.EscapeDataString(attach)}&zidy_code=&sign={sign}");
        }

        /// <summary>
        /// Returns the scalar as text, so NULL, such as string_agg over no rows, gives an empty
        /// string.
        /// </summary>
        static string Row(string sql) => Convert.ToString(Site.Sql(sql));

        [Fact]
        public void PaidReturnMarksPaymentAndOrderPaid()
        {
            int area = Area();
            string num = Order(area);

            string page = Return(num, area);

            Assert.Contains("支付成功！", page);
            Assert.Contains(">15173<", page);
            Assert.Contains(">" + num + "<", page);
            Assert.Contains(">100元<", page);
            // One concatenated row checks the status, the platform text and that SuccessTime was
            // set within the last minute.
            Assert.Equal("1 15173支付方式--即时到账 true", Row($"select Status || ' ' || PlatformInfo || ' ' || (SuccessTime > now() - interval '1 minute') from Payment where PaymentNum = '{num}'"));
            Assert.Equal("1 0", Row($"select Status || ' ' || IsHidden from GM_Pay where PaymentNum = '{num}'"));
            // A second return for the same order still reports success, and the count below shows
            // the SQL is queued only once.
            Assert.Contains("支付成功！", Return(num, area));
            Assert.Equal("1", Row($"select count(*) from GmSql where ExecuteGid = {area}"));
        }

        [Fact]
        public void FailureCodeReleasesPaymentAndOrderButWrongSignLeavesThem()
        {
            int area = Area();
            string wrongSign = Order(area), failed = Order(area);

            // A forged signature is refused and leaves its rows alone, while failure code 3
            // deletes both rows of the failed order.
            Assert.Contains("支付失败！", Return(wrongSign, area, signKey: "forged"));
            Assert.Contains("15173支付返回支付失败！", Return(failed, area, result: "3"));
            // Only wrongSign remains in either table, and its order is still unpaid.
            Assert.Equal(wrongSign, Row($"select string_agg(PaymentNum, ',') from Payment where PaymentNum in ('{wrongSign}', '{failed}')"));
            Assert.Equal(wrongSign + " 0", Row($"select string_agg(PaymentNum || ' ' || Status, ',') from GM_Pay where PaymentNum in ('{wrongSign}', '{failed}')"));
        }

        /// <summary>
        /// Builds an area with the given Condition and PointMax 50, pays one order in it and
        /// returns the queued GmSql rows as text.
        /// </summary>
        string Queued(int condition, int points, string fee)
        {
            int area = Area(condition: condition, pointMax: 50);
            Return(Order(area, points), area, fee: fee);
            return Row($"select string_agg(ExecuteSql || ' ' || IsExecute, ';') from GmSql where ExecuteGid = {area}");
        }

        [Fact]
        public void GameSqlIsQueuedAtTheAreasThreshold()
        {
            // With Condition 0 the fee is compared with PointMax, so 50.00 queues and 49 does not;
            // with Condition 1 the order's Points decide, so 50 queues and 49 does not, whatever
            // the fee.
            Assert.Equal("update role set gold = gold + 1 0", Queued(0, 0, "50.00"));
            Assert.Equal("", Queued(0, 100, "49"));
            Assert.Equal("update role set gold = gold + 1 0", Queued(1, 50, "1"));
            Assert.Equal("", Queued(1, 49, "100"));
        }

        /// <summary>Pays a new order in an area that has 100 paid a minute ago, and returns its IsHidden.</summary>
        int PayAfterHistory(int area, bool hiddenTwoDaysAgo = false)
        {
            // The history is one order of 100 paid a minute earlier in the same area, plus an
            // optional hidden order older than a day.
            Order(area, status: 1, payTime: "now() - interval '1 minute'");
            if (hiddenTwoDaysAgo) Order(area, status: 1, hidden: 1, payTime: "now() - interval '2 days'");
            string num = Order(area, payTime: "now()");
            Return(num, area);
            return Site.Id($"select IsHidden from GM_Pay where PaymentNum = '{num}'");
        }

        /// <summary>
        /// Builds the Rules XML for an area, varying ratio, money and unit while the other settings
        /// stay fixed.
        /// </summary>
        static string Rules(int ratio, int money, string unit = "day") =>
            $"<GameConfig><isopen>open</isopen><ratio>{ratio}</ratio><doff>1</doff><unit>{unit}</unit><distance>1</distance><type>0</type><degree>5</degree><money>{money}</money></GameConfig>";

        [Fact]
        public void OrdersAreHiddenByTheAreasRulesElseGameConfig()
        {
            // Without Rules the Game's Doff decides: with Doff 1 the first new order after the
            // history is hidden and the next is not.
            int byConfig = Area(doff: 1);
            Assert.Equal(1, PayAfterHistory(byConfig));
            string next = Order(byConfig, payTime: "now()");
            Return(next, byConfig);
            Assert.Equal(0, Site.Id($"select IsHidden from GM_Pay where PaymentNum = '{next}'"));

            // With Doff 0 no order is hidden.
            Assert.Equal(0, PayAfterHistory(Area(doff: 0)));
            // Rules take precedence over Doff, and ratio 20 with money 1000 leaves the order
            // visible.
            Assert.Equal(0, PayAfterHistory(Area(doff: 1, rules: Rules(20, 1000))));
            // With a hidden order two days back, ratio 50 leaves the new order visible while ratio
            // 60 hides it, whether the unit is day or hour.
            Assert.Equal(0, PayAfterHistory(Area(doff: 1, rules: Rules(50, 100)), hiddenTwoDaysAgo: true));
            Assert.Equal(1, PayAfterHistory(Area(doff: 1, rules: Rules(60, 100)), hiddenTwoDaysAgo: true));
            Assert.Equal(1, PayAfterHistory(Area(doff: 1, rules: Rules(60, 100, "hour")), hiddenTwoDaysAgo: true));
        }
    }
}
