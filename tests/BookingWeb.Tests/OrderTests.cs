/*
 * Tests the booking order pages of a running site: the form's defaults, daily numbering, the
 * stale-save check, submit and its mail, cancel and delete, copy, list filters, templates and
 * suggestions. Its public helpers SaveOrder and Field are used by the other test classes too.
 * SaveOrder posts the form and returns the new ORDNO, and Field reads an input's value out of
 * rendered HTML. Mail is sent by a background job, so Wait polls the database until a row reaches
 * the expected state or the time runs out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace BookingWeb.Tests
{
    public class OrderTests
    {
        private static string Message(JsonElement resp) => resp.GetProperty("Message").GetString();

        /// <summary>Saves (or submits) an order as the form does; answers its ORDNO.</summary>
        public static string SaveOrder(Site site, string status, params (string, string)[] fields)
        {
            var form = new List<(string, string)> { ("BSSTATUS", status), ("CtrnList[0].CTNALL", "20GP"), ("CtrnList[0].CTNNUM", "2"),
                ("CtrnList[1].CTNALL", "40HQ"), ("CtrnList[1].CTNNUM", "1") };
            form.AddRange(fields);
            var resp = site.Post("Booking/OrderSave", form.ToArray());
            Assert.True(resp.GetProperty("Success").GetBoolean(), resp.ToString());
            return resp.GetProperty("Url").GetString().Split("ordno=")[1];
        }

        /// <summary>
        /// Matches an input whose name attribute comes before its value in the same tag;
        /// Regex.Escape matters because names like CtrnList[0].CTNALL contain brackets and dots.
        /// With no match, Groups[1].Value is "", not null.
        /// </summary>
        public static string Field(string html, string name) =>
            Regex.Match(html, "name=\"" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// Returns the last value read even after the timeout, so the caller's Assert.Equal shows
        /// what the row actually held.
        /// </summary>
        private static T Wait<T>(Func<T> read, Func<T, bool> done)
        {
            var end = DateTime.Now.AddSeconds(180); // the job sends one queued mail per 5 s run, and a test run queues a dozen
            var value = read();
            while (!done(value) && DateTime.Now < end) { Thread.Sleep(500); value = read(); }
            return value;
        }

        [Fact]
        public void Order_is_saved_numbered_per_day_and_refused_when_stale()
        {
            Site.NewCompany("13600000001", "pw");
            using var site = Site.LoggedIn("13600000001", "pw");
            var blank = site.GetText("Booking/Order");
            // MARKS is read with its own pattern because its default is the element's text, not a
            // value attribute.
            Assert.Equal("N.M", Regex.Match(blank, "name=\"MARKS\"[^>]*>\\s*([^<]*)<").Groups[1].Value.Trim());
            Assert.Equal("FREIGHT PREPAID", Field(blank, "BLFRT"));

            var first = SaveOrder(site, "Create", ("VESSEL", "MSC OSCAR"), ("VOYNO", "1"), ("ETD", "2026-12-28"));
            var second = SaveOrder(site, "Create", ("VESSEL", "MSC OSCAR"), ("VOYNO", "2"));
            var day = "DM" + DateTime.Today.ToString("yyyyMMdd");
            // Numbers are "DM" + today's yyyyMMdd + a four-digit sequence; this fresh company's
            // first two orders get 0001 and 0002.
            Assert.Equal(day + "0001", Site.Sql("SELECT ORDERNO FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", first)));
            Assert.Equal(day + "0002", Site.Sql("SELECT ORDERNO FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", second)));

            var html = site.GetText("Booking/Order?ordno=" + first);
            // The container lines may render in either order, so 20GP is accepted at index 0 or,
            // failing that, at index 1.
            Assert.Equal("20GP", Field(html, "CtrnList[0].CTNALL") == "20GP" ? "20GP" : Field(html, "CtrnList[1].CTNALL"));
            Assert.Equal("2026-12-28", Field(html, "ETD"));
            // CNTRTOTAL joins each type and count as TYPE*COUNT with " / ", giving "20GP*2 /
            // 40HQ*1" for the lines SaveOrder sends.
            Assert.Equal("20GP*2 / 40HQ*1", Site.Sql("SELECT CNTRTOTAL FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", first)));
            var stamp = Field(html, "MODIFYTIME");
            // The save with the current stamp succeeds and sets VOYNO to 1B, which makes the stamp
            // read above stale.
            SaveOrder(site, "Create", ("ORDNO", first), ("ORDERNO", day + "0001"), ("MODIFYTIME", stamp), ("VOYNO", "1B"));
            // Reposting the old stamp is refused, and VOYNO stays 1B.
            var stale = site.Post("Booking/OrderSave", ("ORDNO", first), ("BSSTATUS", "Create"), ("MODIFYTIME", stamp), ("VOYNO", "1C"));
            Assert.Equal("数据已被他人保存，请刷新后重试", Message(stale));
            Assert.Equal("1B", Site.Sql("SELECT VOYNO FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", first)));
        }

        [Fact]
        public void Submit_logs_status_and_mails_the_client_then_cancel_and_delete_follow_the_status()
        {
            Site.NewCompany("13600000002", "pw");
            using var site = Site.LoggedIn("13600000002", "pw");
            var ordno = SaveOrder(site, "Submit", ("VESSEL", "MAERSK EDINBURGH"), ("PORTDISCHARGE", "LOS ANGELES"));
            var orderNo = (string)Site.Sql("SELECT ORDERNO FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", ordno));
            var html = site.GetText("Booking/Order?ordno=" + ordno);
            // The order page lists its log entries, here the save and the submit.
            Assert.Contains("订舱保存", html);
            Assert.Contains("订舱提交", html);

            // The mail row is found by its title, which contains the order's ORDERNO.
            var status = Wait(() => (string)Site.Sql("SELECT STATUS FROM OP_SEND_MAIL WHERE TITLE LIKE @t", ("@t", "%" + orderNo + "%")), s => s == "Success");
            Assert.Equal("Success", status);
            // Sent mails are written as files to the folder named by the BOOKING_MAIL_OUTBOX
            // environment variable, which the tests search for the body text.
            var outbox = Environment.GetEnvironmentVariable("BOOKING_MAIL_OUTBOX");
            Assert.Contains(Directory.GetFiles(outbox), f => File.ReadAllText(f).Contains("订舱编号：" + orderNo));

            using (var other = Site.LoggedIn())
            {
                Assert.Equal("要查看的数据不存在", other.GetText("Booking/Order?ordno=" + ordno));
                other.Send(HttpMethod.Post, "Booking/CancelSubmit", new FormUrlEncodedContent(new Dictionary<string, string> { ["ordno"] = ordno }));
                Assert.Equal("Submit", Site.Sql("SELECT BSSTATUS FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", ordno)));
            }
            // A submitted order cannot be deleted until its submit is cancelled.
            Assert.Equal("操作失败", Message(site.Post("Booking/OrderDelete", ("ordno", ordno))));
            Assert.True(site.Post("Booking/CancelSubmit", ("ordno", ordno)).GetProperty("Success").GetBoolean());
            Assert.DoesNotContain("订舱提交", site.GetText("Booking/Order?ordno=" + ordno));
            Assert.Equal("只有已提交的订舱才能撤销", Message(site.Post("Booking/CancelSubmit", ("ordno", ordno))));
            Assert.True(site.Post("Booking/OrderDelete", ("ordno", ordno)).GetProperty("Success").GetBoolean());
            // COUNT comes back as a boxed long, so the expected value is 0L; an int 0 would not
            // compare equal.
            Assert.Equal(0L, Site.Sql("SELECT COUNT(*) FROM OP_CTN WHERE ORDNO = @o", ("@o", ordno)));
        }

        [Fact]
        public void Queued_mail_is_sent_with_its_body_or_ends_failed()
        {
            // BADMAIL points at the local SMTP server on port 2525 with a wrong password, and
            // NOSMTP has no server at all.
            Site.Sql(@"INSERT INTO SYS_CLIENT (GID, NAME, CODE, EMAIL, SMTP_SERVER, SMTP_PORT, SMTP_SSL, MAIL_ACCOUNT, MAIL_PASSWORD)
                       VALUES ('BADMAIL', 'bad', 'BM', 'x@demo.local', '127.0.0.1', 2525, 0, 'booking@demo.local', 'wrong'), ('NOSMTP', 'no smtp', 'NS', '', '', 25, 0, '', '')");
            // Queues a mail row directly in state Create with no tries made, for the background
            // job to pick up.
            string Queue(string client, string to, string bodyType, string body)
            {
                var gid = Guid.NewGuid().ToString();
                Site.Sql(@"INSERT INTO OP_SEND_MAIL (GID, TITLE, SEND_TO, CC_TO, BODY, BODY_TYPE, STATUS, CREATE_TIME, TRY_COUNT, CLIENT_ID)
                           VALUES (@g, 'queued', @to, '', @body, @type, 'Create', '2000-01-01', 0, @c)", ("@g", gid), ("@to", to), ("@body", body), ("@type", bodyType), ("@c", client));
                return gid;
            }
            // Status and try count are read together, for example "Fail3" after three failed
            // attempts.
            string State(string gid) => (string)Site.Sql("SELECT CONCAT(STATUS, TRY_COUNT) FROM OP_SEND_MAIL WHERE GID = @g", ("@g", gid));
            var refused = Queue("BADMAIL", "x@demo.local", "Text", "body");
            var unconfigured = Queue("NOSMTP", "x@demo.local", "Text", "body");
            var twoAddresses = Queue("DEMO", "a@demo.local;b@demo.local", "Text", "body");
            var html = Queue("DEMO", "x@demo.local", "Html", "<p>HTML-BODY-1</p>");
            // A refused login is tried three times before the mail is marked failed, while a
            // client without SMTP settings fails after one try.
            Assert.Equal("Fail3", Wait(() => State(refused), s => s == "Fail3"));
            Assert.Equal("Fail1", Wait(() => State(unconfigured), s => s == "Fail1"));
            // Two addresses joined by ";" end as Fail3, the same as the refused login.
            Assert.Equal("Fail3", Wait(() => State(twoAddresses), s => s == "Fail3"));
            Assert.Equal("Success1", Wait(() => State(html), s => s == "Success1"));
            var outbox = Environment.GetEnvironmentVariable("BOOKING_MAIL_OUTBOX");
            // The HTML mail's file carries the text/html type together with the body unchanged.
            Assert.Contains(Directory.GetFiles(outbox), f => File.ReadAllText(f).Contains("text/html") && File.ReadAllText(f).Contains("<p>HTML-BODY-1</p>"));
        }

        [Fact]
        public void Copy_list_templates_and_suggestions()
        {
            Site.NewCompany("13600000003", "pw");
            using var site = Site.LoggedIn("13600000003", "pw");
            var a = SaveOrder(site, "Create", ("MBLNO", "MB-A"), ("VESSEL", "COSCO SHIPPING ARIES"), ("VOYNO", "A1"), ("ETD", "2026-12-20"));
            SaveOrder(site, "Submit", ("MBLNO", "MB-B"), ("VESSEL", "MSC OSCAR"), ("VOYNO", "B1"), ("ETD", "2026-12-25"));
            SaveOrder(site, "Create", ("MBLNO", "MB-C"), ("VESSEL", "MSC OSCAR"), ("VOYNO", "C1"), ("ETD", "2027-01-05"));

            var copy = site.GetText("Booking/Copy?srcORDNO=" + a);
            Assert.Equal("", Field(copy, "ORDNO"));
            Assert.Equal("COSCO SHIPPING ARIES", Field(copy, "VESSEL"));

            Assert.Contains("<table", site.GetText("Booking/OrderList"));
            string[] Mblnos(params (string, string)[] form) => site.Post("Booking/OrderListData", form).GetProperty("DataList")
                .EnumerateArray().Select(r => r.GetProperty("MBLNO").GetString()).ToArray();
            // The lower-case filter "msc" matches both MSC OSCAR orders, and the sort direction
            // decides their order.
            Assert.Equal(new[] { "MB-B", "MB-C" }, Mblnos(("VESSEL", "msc"), ("sort", "MBLNO"), ("order", "asc"), ("offset", "0")));
            Assert.Equal(new[] { "MB-C", "MB-B" }, Mblnos(("VESSEL", "msc"), ("sort", "MBLNO"), ("order", "desc"), ("offset", "0")));
            // ETD_END 2026-12-31 leaves out MB-C, which sails on 2027-01-05.
            Assert.Equal(new[] { "MB-A", "MB-B" }, Mblnos(("ETD_END", "2026-12-31"), ("sort", "ETD"), ("order", "asc"), ("offset", "0")));
            // Sorted by MBLNO as A, B, C, offset 1 with limit 1 returns only MB-B.
            Assert.Equal(new[] { "MB-B" }, Mblnos(("sort", "MBLNO"), ("order", "asc"), ("offset", "1"), ("limit", "1")));
            var list = site.Post("Booking/OrderListData", ("MBLNO", "MB-B"), ("offset", "0"));
            Assert.Equal(1, list.GetProperty("Total").GetInt32());
            Assert.Equal("已提交", list.GetProperty("DataList")[0].GetProperty("BSSTATUS_NAME").GetString());

            site.Post("Template/SaveTemplate", ("NAME", "常用"), ("CATE", "order"), ("CONTENT", "{\"SHIPPER\":\"S1\"}"));
            var templates = Site.Json(site.Get("Template/GetTemplates?cate=order"));
            Assert.Equal("{\"SHIPPER\":\"S1\"}", templates[0].GetProperty("CONTENT").GetString());

            var yards = Site.Json(site.Get("Common/SuggestYard?keyword=东港")).GetProperty("value");
            Assert.Equal("东港堆场", yards[0].GetProperty("SHORTNAME").GetString());
            // SuggestCTN answers its list under "value"; four container types are expected.
            Assert.Equal(4, Site.Json(site.Get("Common/SuggestCTN")).GetProperty("value").GetArrayLength());
        }

        [Fact]
        public void Company_not_identified_cannot_book()
        {
            // The third argument gives the company the state "Identifying", and its order page
            // then shows the refusal text instead of the form.
            Site.NewCompany("13600000004", "pw", "Identifying");
            using var site = Site.LoggedIn("13600000004", "pw");
            Assert.Contains("您的公司尚未通过认证，暂不能订舱", site.GetText("Booking/Order"));
        }
    }
}
