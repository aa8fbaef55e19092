using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;

namespace EvreTix.Tests
{
    /// <summary>
    /// The site that test.sh starts on 127.0.0.1:8080, and its PostgreSQL database.
    /// </summary>
    static class Site
    {
        const string Url = "http://127.0.0.1:8080";

        public static object Sql(string sql)
        {
            // A connection separate from the site's, so the tests see what the site committed.
            using (var conn = new NpgsqlConnection("Host=127.0.0.1;Database=evretix;Username=evretix;Password=evretix"))
            {
                conn.Open();
                // First column of the first row, or null when there are no rows.
                return new NpgsqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public static int Id(string sql) => Convert.ToInt32(Sql(sql));

        /// <summary>
        /// 10 hex characters of a GUID, enough for names unique within a run.
        /// </summary>
        public static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// The cookie container keeps the forms-auth cookie, so one client stays logged in across
        /// requests.
        /// </summary>
        public static HttpClient Client() => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public static string Get(HttpClient client, string path) => client.GetStringAsync(Url + path).Result;

        /// <summary>Posts the form of page back to path with its hidden fields and the given ones.</summary>
        public static string Post(HttpClient client, string path, string page, params string[] fields)
        {
            // Matches hidden inputs only in name, id, value attribute order.
            var form = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // fields alternate name and value. A pair overrides a hidden field with the same name.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // Posting to the form's own action keeps any ReturnUrl from the redirect.
            var action = WebUtility.HtmlDecode(Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
            var response = client.PostAsync(new Uri(new Uri(Url + path), action), new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Makes the GM "gm{UserID}" with password "pw", whose user group is its own UserID.</summary>
        public static int Gm()
        {
            // md5('pw') is lowercase hex, like StringHelper.MD5("pw"), so CheckLogin accepts it.
            int id = Id($"insert into UserInfo (UserName, UserPwd) values ('{Unique()}', md5('pw')) returning UserID");
            // The name uses the new UserID, so it can only be set after the insert.
            Sql($"update UserInfo set UserName = 'gm' || UserID, GroupID = UserID where UserID = {id}");
            return id;
        }

        /// <summary>Opens the GM's list, logs in on the login page that it leads to, and returns the page that this brings back.</summary>
        public static string Login(HttpClient client, int gm, string password = "pw")
        {
            const string list = "/5/DaltaFen/User/Payment.aspx";
            // Not yet logged in, so HttpClient follows the redirect to the login page.
            string login = Get(client, list);
            // A successful login redirects back to ReturnUrl, so this returns the list page.
            return Post(client, "/5/DaltaFen/User/Login.aspx", login, "UserName", "gm" + gm, "Password", password, "LoginButton", "登录");
        }
    }
}
