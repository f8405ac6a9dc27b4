/*
 * Drives the booking site over HTTP as one session that keeps its cookies, and reaches the MySQL
 * database and the SMS outbox file directly for setup and checks. Every request goes through Send,
 * which adds the client segment to relative paths. GetText and Post build on Send and assert a 200
 * status before returning the body as text or as a detached JSON element. LoggedIn creates a
 * session and logs in first, so later calls on that instance carry the login cookie. The static
 * helpers open their own connection or read the file on each call and share no state with
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using MySqlConnector;

namespace BookingWeb.Tests
{
    /// <summary>
    /// One browser session against the site that test.sh started (BOOKING_URL), with its own cookies.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public const string Client = "DEMO";
        public const string AdminMobile = "13800000001";
        public const string AdminPassword = "admin123";

        private readonly HttpClient http;

        public Site()
        {
            // Redirects are not followed, so tests can assert the 302 and its Location header. The
            // cookie container keeps the session cookie between calls on this instance.
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false };
            // Without BOOKING_URL, requests go to the local default address.
            http = new HttpClient(handler) { BaseAddress = new Uri(Environment.GetEnvironmentVariable("BOOKING_URL") ?? "http://127.0.0.1:18080") };
        }

        public static Site LoggedIn(string mobile = AdminMobile, string password = AdminPassword)
        {
            var site = new Site();
            var resp = site.Post("User/Login", ("mobile", mobile), ("password", password));
            // If Success is false, the test fails and shows the whole response as the message.
            Assert.True(resp.GetProperty("Success").GetBoolean(), resp.ToString());
            return site;
        }

        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null)
        {
            // A leading slash skips the client prefix. For example, "User/Login" becomes
            // "/DEMO/User/Login", while "/NOPE/User/Login" is sent unchanged.
            var url = path.StartsWith("/") ? path : "/" + Client + "/" + path;
            // .Result blocks until the response arrives. A non-success status comes back as a
            // response and is not thrown.
            return http.SendAsync(new HttpRequestMessage(method, url) { Content = content }).Result;
        }

        public HttpResponseMessage Get(string path) => Send(HttpMethod.Get, path);

        public string GetText(string path)
        {
            var resp = Get(path);
            Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
            return resp.Content.ReadAsStringAsync().Result;
        }

        public JsonElement Post(string path, params (string, string)[] form)
        {
            var list = new List<KeyValuePair<string, string>>();
            // Pairs keep their order, so a repeated key is posted twice.
            foreach (var (k, v) in form) list.Add(new KeyValuePair<string, string>(k, v));
            return Json(Send(HttpMethod.Post, path, new FormUrlEncodedContent(list)));
        }

        public JsonElement Post(string path, HttpContent content) => Json(Send(HttpMethod.Post, path, content));

        public static JsonElement Json(HttpResponseMessage resp)
        {
            var text = resp.Content.ReadAsStringAsync().Result;
            // The failure message carries the status code and the body, so a failed assertion
            // shows the server's answer.
            Assert.True(resp.StatusCode == HttpStatusCode.OK, (int)resp.StatusCode + " " + text);
            // Clone detaches the element from its JsonDocument, so the returned value does not
            // depend on that document.
            return JsonDocument.Parse(text).RootElement.Clone();
        }

        /// <summary>Runs SQL with parameters on the test database (BOOKING_DB), for the back office's steps.</summary>
        public static object Sql(string sql, params (string, object)[] args)
        {
            using var conn = new MySqlConnection(Environment.GetEnvironmentVariable("BOOKING_DB"));
            conn.Open();
            using var cmd = new MySqlCommand(sql, conn);
            // Parameter names must match the placeholders in sql, including the @.
            foreach (var (k, v) in args) cmd.Parameters.AddWithValue(k, v);
            // Returns the first column of the first row, or null when there is no row.
            return cmd.ExecuteScalar();
        }

        /// <summary>A company admin written as the back office would (registration needs a captcha read by eye).</summary>
        public static string NewCompany(string mobile, string password, string state = "Indentified")
        {
            // The GID is returned so tests can look up or change the inserted row.
            var gid = Guid.NewGuid().ToString();
            Sql(@"INSERT INTO SYS_USER (GID, CLIENT_ID, NAME, MOBILE, PASSWORD, EMAIL, COMPANY_NAME, IDENTIFICATION_STATE, IS_ADMIN, REG_TIME, STATUS, INFO_CLIENT)
                  VALUES (@gid, @client, @name, @mobile, @pwd, 'test@shipper.local', @company, @state, 1, NOW(), 'Active', 'SHIPCO')",
                ("@gid", gid), ("@client", Client), ("@name", "测试" + mobile), ("@mobile", mobile), ("@pwd", password),
                ("@company", "测试公司" + mobile), ("@state", state));
            return gid;
        }

        /// <summary>The last SMS code the SMS stand-in "sent" to this mobile (its outbox file).</summary>
        public static string SmsCode(string mobile)
        {
            var outbox = System.IO.Path.Combine(Environment.GetEnvironmentVariable("BOOKING_SITE"), "App_Data", "sms-outbox.txt");
            string code = null;
            foreach (var line in System.IO.File.ReadAllLines(outbox))
            {
                var f = line.Split('\t');
                // Lines are tab-separated, with the mobile in the first field and a JSON payload
                // in the fourth. Later matches overwrite earlier ones, so the last code wins, and
                // null is returned if the mobile never appears.
                if (f[0] == mobile) code = JsonDocument.Parse(f[3]).RootElement.GetProperty("code").GetString();
            }
            return code;
        }

        public void Dispose() => http.Dispose();
    }
}
