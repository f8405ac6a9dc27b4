/*
 * Covers three areas of the site: the client table, which only a manager may list and edit; the
 * operation and fee lists, built from back-office data for the logged-in company; and the
 * operation log, with the fields that changed between two saves. The default login acts as the
 * manager, while each fresh company made by Site.NewCompany is refused the client pages. The log
 * tests make two saves through OrderTests and the shipping-instruction form, and each save adds a
 * log entry that Log/ChangeData compares with the one before it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace BookingWeb.Tests
{
    public class DispatchLogManageTests
    {
        [Fact]
        public void Manager_lists_and_edits_clients_and_others_are_refused()
        {
            using var manager = Site.LoggedIn();
            Assert.Contains("<table", manager.GetText("Manage/ClientList"));
            var clients = manager.Post("Manage/ClientListData", ("offset", "0"));
            Assert.Contains(clients.EnumerateArray(), c => c.GetProperty("GID").GetString() == "DEMO");
            // The edit page renders the stored values of the DEMO client into its inputs.
            Assert.Contains("value=\"booking@demo.local\"", manager.GetText("Manage/ClientEdit?gid=DEMO"));

            // The row is inserted directly, so ClientSave below has an existing GID to update.
            Site.Sql(@"INSERT INTO SYS_CLIENT (GID, NAME, CODE, SMTP_PORT, SMTP_SSL) VALUES ('EDITME', 'old', 'ED', 25, 0)");
            var saved = manager.Post("Manage/ClientSave", ("GID", "EDITME"), ("NAME", "新名称"), ("CODE", "ED"), ("SMTP_SERVER", "127.0.0.1"),
                ("SMTP_PORT", "2525"), ("SMTP_SSL", "true"), ("MAIL_ACCOUNT", "a@b.c"), ("MAIL_PASSWORD", "p"));
            Assert.True(saved.GetProperty("Success").GetBoolean());
            // The form's "true" for SMTP_SSL is stored as 1, and the port arrives as the number
            // 2525; CONCAT_WS joins the four columns so that one query checks them all.
            Assert.Equal("新名称|2525|1|a@b.c", Site.Sql("SELECT CONCAT_WS('|', NAME, SMTP_PORT, SMTP_SSL, MAIL_ACCOUNT) FROM SYS_CLIENT WHERE GID = 'EDITME'"));

            Site.NewCompany("13400000001", "pw");
            using var admin = Site.LoggedIn("13400000001", "pw");
            Assert.Equal("非管理员用户", admin.GetText("Manage/ClientList"));
            // The refusal comes back as plain text, not JSON, so the raw body is read through Send
            // instead of Post.
            Assert.Equal("非管理员用户", admin.Send(System.Net.Http.HttpMethod.Post, "Manage/ClientListData").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Operations_and_fees_come_from_the_dispatch_back_office_for_the_logged_in_company()
        {
            using var site = Site.LoggedIn();
            Assert.Contains("<table", site.GetText("Booking/OpSeaeList"));
            // Offset 1 with limit 1 returns the second of the company's three rows. This list
            // answers with lower-case "total" and "rows", unlike the Total and DataList of the
            // other lists.
            var page = site.Post("Booking/OpSeaeList", ("condition", ""), ("offset", "1"), ("limit", "1"));
            Assert.Equal(3, page.GetProperty("total").GetInt32());
            Assert.Equal("BS2612002", page.GetProperty("rows")[0].GetProperty("BSNO").GetString());
            // A lower-case condition still finds exactly one operation, which Single enforces.
            var found = site.Post("Booking/OpSeaeList", ("condition", "oscar"), ("offset", "0"));
            Assert.Equal("MSCU3000001", found.GetProperty("rows").EnumerateArray().Single().GetProperty("MBLNO").GetString());

            var feePage = site.GetText("Booking/OpFeeList?BSNO=BS2612001");
            Assert.Contains("6216 0000 1111 2222", feePage);
            Assert.Contains("8888 0000 3333 4444", feePage);
            var fees = site.Post("Booking/OpFeeListData", ("BSNO", "BS2612001")).GetProperty("rows");
            // The fee rows of BS2612001 add up to 2150 in AMOUNT_RMB.
            Assert.Equal(2150m, fees.EnumerateArray().Sum(f => f.GetProperty("AMOUNT_RMB").GetDecimal()));

            Site.NewCompany("13400000002", "pw");
            // Pointing the new user's INFO_CLIENT at OTHERCO changes which back-office rows it
            // sees: exactly one, with MBLNO OOLU9000001.
            Site.Sql("UPDATE SYS_USER SET INFO_CLIENT = 'OTHERCO' WHERE MOBILE = '13400000002'");
            using var other = Site.LoggedIn("13400000002", "pw");
            var rows = other.Post("Booking/OpSeaeList", ("condition", ""), ("offset", "0")).GetProperty("rows");
            Assert.Equal("OOLU9000001", rows.EnumerateArray().Single().GetProperty("MBLNO").GetString());
        }

        [Fact]
        public void Log_lists_saves_and_shows_what_changed()
        {
            Site.NewCompany("13400000003", "pw");
            using var site = Site.LoggedIn("13400000003", "pw");
            Assert.Contains("<table", site.GetText("Log/LogView"));
            var ordno = OrderTests.SaveOrder(site, "Create", ("MBLNO", "LOGMB1"), ("VOYNO", "V1"));
            var stamp = OrderTests.Field(site.GetText("Booking/Order?ordno=" + ordno), "MODIFYTIME");
            // The second save sends back the first save's MODIFYTIME and changes only VOYNO from
            // V1 to V2.
            OrderTests.SaveOrder(site, "Create", ("ORDNO", ordno), ("MODIFYTIME", stamp), ("MBLNO", "LOGMB1"), ("VOYNO", "V2"));

            // Appends offset 0 to whatever filter fields the caller passes.
            JsonElement Logs(params (string, string)[] form) => site.Post("Log/LogData", form.Append(("offset", "0")).ToArray());
            // both saves may fall in the same second of OpTime: the later one has the higher LogId
            var logs = Logs(("MBLNO", "LOGMB1")).GetProperty("DataList").EnumerateArray().OrderByDescending(l => l.GetProperty("LogId").GetInt32()).ToArray();
            Assert.Equal(2, logs.Length);
            Assert.Equal("订舱", logs[0].GetProperty("Module").GetString());
            Assert.Equal("保存", logs[0].GetProperty("Type").GetString());
            Assert.Equal(0, Logs(("MBLNO", "NOSUCH")).GetProperty("Total").GetInt32());
            // An end date in the past and a start date of today split the same two entries into 0
            // and 2.
            Assert.Equal(0, Logs(("DATE_END", "2000-01-01")).GetProperty("Total").GetInt32());
            Assert.Equal(2, Logs(("DATE_START", System.DateTime.Today.ToString("yyyy-MM-dd"))).GetProperty("Total").GetInt32());

            var changes = site.Post("Log/ChangeData", ("logId", logs[0].GetProperty("LogId").GetInt32().ToString()));
            // Only VOYNO differs between the two saves, so exactly one change is expected.
            var change = changes.GetProperty("ChangeList").EnumerateArray().Single();
            Assert.Equal("VOYNO", change.GetProperty("Field").GetString());
            Assert.Equal("V1", change.GetProperty("SrcValue").GetString());
            Assert.Equal("V2", change.GetProperty("DestValue").GetString());
            using (var other = Site.LoggedIn())
            {
                var form = new System.Net.Http.FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("logId", logs[0].GetProperty("LogId").GetInt32().ToString()) });
                // Another company's request gets a reply without ChangeList.
                Assert.DoesNotContain("ChangeList", other.Send(System.Net.Http.HttpMethod.Post, "Log/ChangeData", form).Content.ReadAsStringAsync().Result);
            }
            var first = site.Post("Log/ChangeData", ("logId", logs[1].GetProperty("LogId").GetInt32().ToString()));
            // The first log entry has no earlier entry to compare with, so a message comes back
            // instead of changes.
            Assert.Equal("没有更早的记录可以比较", first.GetProperty("Message").GetString());
        }

        [Fact]
        public void Log_of_a_shipping_instruction_lists_its_changes()
        {
            Site.NewCompany("13400000004", "pw");
            using var site = Site.LoggedIn("13400000004", "pw");
            var ordno = OrderTests.SaveOrder(site, "Submit", ("VESSEL", "MSC OSCAR"));
            Site.Sql("UPDATE OP_SEAE_ORDER SET BSSTATUS = 'Confirm' WHERE ORDNO = @o", ("@o", ordno));
            // No SINO and no MODIFYTIME make this first save create the instruction with HSCODE
            // 9503.
            var saved = site.Post("Booking/ConfirmSave", ("ORDNO", ordno), ("BSSTATUS", "Create"), ("MBLNO", "LOGSI1"), ("HSCODE", "9503"));
            var sino = saved.GetProperty("Url").GetString().Split("sino=")[1];
            var stamp = OrderTests.Field(site.GetText("Booking/ConfirmEdit?sino=" + sino), "MODIFYTIME");
            site.Post("Booking/ConfirmSave", ("ORDNO", ordno), ("SINO", sino), ("MODIFYTIME", stamp), ("BSSTATUS", "Create"), ("MBLNO", "LOGSI1"), ("HSCODE", "9504"));

            var logs = site.Post("Log/LogData", ("MBLNO", "LOGSI1"), ("offset", "0")).GetProperty("DataList")
                .EnumerateArray().OrderByDescending(l => l.GetProperty("LogId").GetInt32()).ToArray();
            Assert.Equal("截单", logs[0].GetProperty("Module").GetString());
            var change = site.Post("Log/ChangeData", ("logId", logs[0].GetProperty("LogId").GetInt32().ToString()))
                .GetProperty("ChangeList").EnumerateArray().Single();
            // JsonElement's ToString on a string value gives the bare text, so the joined result
            // reads HSCODE|9503|9504 with no quotes.
            Assert.Equal("HSCODE|9503|9504", change.GetProperty("Field").GetString() + "|" + change.GetProperty("SrcValue") + "|" + change.GetProperty("DestValue"));
        }
    }
}
