/*
 * Drives the shipping-instruction pages of a running site over HTTP and checks the results both in
 * the JSON replies and by querying the database through Site.Sql. The helpers build the starting
 * state: an order saved and submitted through OrderTests.SaveOrder and then marked Confirm in the
 * table, an instruction form posted with three containers, and the new SINO read back from the
 * reply's Url. The tests cover saving, container details, submit, cancel and delete, the rules
 * between two instructions on one order, and container lists taken from the yard server or from an
 * uploaded Excel workbook. Those that change data start a fresh company, and a second login checks
 * that another company is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace BookingWeb.Tests
{
    public class ConfirmTests
    {
        private static string Message(JsonElement resp) => resp.GetProperty("Message").GetString();
        private static object OrderColumn(string column, string ordno) => Site.Sql("SELECT " + column + " FROM OP_SEAE_ORDER WHERE ORDNO = @o", ("@o", ordno));

        /// <summary>An order that the forwarder has confirmed (its back office writes BSSTATUS).</summary>
        private static string ConfirmedOrder(Site site, string email = "ops@shipper.local")
        {
            // The EMAIL given here is the address the submit later queues its mail to, as the
            // first test checks against OP_SEND_MAIL.SEND_TO.
            var ordno = OrderTests.SaveOrder(site, "Submit", ("VESSEL", "COSCO SHIPPING ARIES"), ("YARD", "青岛港堆场"), ("EMAIL", email));
            // The confirmation is written straight into the table, as the back office would write
            // it; the Confirm page and the SI saves below start from this state.
            Site.Sql("UPDATE OP_SEAE_ORDER SET BSSTATUS = 'Confirm' WHERE ORDNO = @o", ("@o", ordno));
            return ordno;
        }

        /// <summary>
        /// An empty sino with stamp "0" creates a new instruction; to update one, pass its SINO and
        /// the MODIFYTIME read from Booking/ConfirmEdit. The three containers are what the first
        /// test expects as "20GP*1 / 40HQ*1 / 45HQ*1" and 5 TEU, i.e. 1 + 2 + 2.
        /// </summary>
        private static JsonElement SaveSI(Site site, string ordno, string status, string mblno, string sino = "", string stamp = "0")
        {
            return site.Post("Booking/ConfirmSave", ("ORDNO", ordno), ("SINO", sino), ("MODIFYTIME", stamp), ("BSSTATUS", status), ("MBLNO", mblno),
                ("VESSEL", "COSCO SHIPPING ARIES"), ("ETD", "2026-12-28"), ("CtrnList[0].CTNALL", "20GP"), ("CtrnList[0].CNTRNO", "C1"),
                ("CtrnList[1].CTNALL", "40HQ"), ("CtrnList[1].CNTRNO", "C2"), ("CtrnList[2].CTNALL", "45HQ"), ("CtrnList[2].CNTRNO", "C3"));
        }

        /// <summary>
        /// Takes whatever follows "sino=" in the returned Url; if the reply has no such text,
        /// indexing [1] throws instead of returning an empty SINO.
        /// </summary>
        private static string Sino(JsonElement resp) => resp.GetProperty("Url").GetString().Split("sino=")[1];

        /// <summary>
        /// The same code fills either workbook type, so one call builds an .xlsx file
        /// (XSSFWorkbook) and another an .xls file (HSSFWorkbook). Row 0 holds the eight column
        /// titles; without withRows the sheet has only that header, which the server answers with
        /// "excel无数据！".
        /// </summary>
        private static byte[] Workbook(IWorkbook book, bool withRows)
        {
            var sheet = book.CreateSheet("箱");
            var head = new[] { "箱型", "箱号", "封号", "件数", "包装", "毛重", "尺码", "皮重" };
            var header = sheet.CreateRow(0);
            for (int i = 0; i < head.Length; i++) header.CreateCell(i).SetCellValue(head[i]);
            if (withRows)
            {
                var row = sheet.CreateRow(1);
                // The cells are written as text in the header's order; the upload test expects the
                // server to turn "120" into an integer PKGS and "9800.5" into a decimal KGS.
                var values = new[] { "40GP", "TGHU1234567", "SL9", "120", "CARTONS", "9800.5", "55", "3700" };
                for (int i = 0; i < values.Length; i++) row.CreateCell(i).SetCellValue(values[i]);
            }
            using var ms = new MemoryStream();
            book.Write(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// The file goes as a multipart part named "file", and its name goes with it; the tests
        /// vary only its extension and its case (.xlsx, .XLS, .csv).
        /// </summary>
        private static JsonElement Upload(Site site, byte[] file, string name) =>
            site.Post("Booking/CtrnFromExcel", new MultipartFormDataContent { { new ByteArrayContent(file), "file", name } });

        [Fact]
        public void Shipping_instruction_is_saved_detailed_submitted_cancelled_and_deleted()
        {
            Site.NewCompany("13500000001", "pw");
            using var site = Site.LoggedIn("13500000001", "pw");
            var ordno = ConfirmedOrder(site);
            // Once BSSTATUS is Confirm, the order page links to the instruction form for that
            // order.
            Assert.Contains("Booking/Confirm?ordno=" + ordno, site.GetText("Booking/Order?ordno=" + ordno));
            Assert.Equal("COSCO SHIPPING ARIES", OrderTests.Field(site.GetText("Booking/Confirm?ordno=" + ordno), "VESSEL"));

            var saved = SaveSI(site, ordno, "Create", "SIMB0001");
            Assert.True(saved.GetProperty("Success").GetBoolean(), saved.ToString());
            var sino = Sino(saved);
            // The instruction's status is mirrored into the order's SISTATUS column, which the
            // rest of this test follows through submit, cancel and delete.
            Assert.Equal("Create", OrderColumn("SISTATUS", ordno));
            Assert.Equal("20GP*1 / 40HQ*1 / 45HQ*1", Site.Sql("SELECT CNTRTOTAL FROM OP_SEAE_SI WHERE SINO = @s", ("@s", sino)));
            // The instruction's container rows are stored in OP_CTN with the SINO in the ORDNO
            // column, so the query filters ORDNO by the SINO.
            Assert.Equal(5m, Convert.ToDecimal(Site.Sql("SELECT SUM(TEU) FROM OP_CTN WHERE ORDNO = @s", ("@s", sino))));

            var ctn = (string)Site.Sql("SELECT CTN_ID FROM OP_CTN WHERE ORDNO = @s AND CNTRNO = 'C2'", ("@s", sino));
            Assert.Contains("C2", site.GetText("Booking/CtnDetail?sino=" + sino));
            // Two detail lines of 30 and 10 packages for container C2 give the total of 40 checked
            // below.
            Assert.True(site.Post("Booking/SaveDetailData", ("list[0].CTN_ID", ctn), ("list[0].DetailList[0].PKGS", "30"),
                ("list[0].DetailList[0].DESCRIPTION", "TOYS"), ("list[0].DetailList[1].PKGS", "10")).GetProperty("Success").GetBoolean());
            Assert.Equal(40m, Convert.ToDecimal(Site.Sql("SELECT SUM(PKGS) FROM OP_CTN_DETAIL WHERE CTN_ID = @c", ("@c", ctn))));
            Assert.Contains("TOYS", site.GetText("Booking/CtnDetail?sino=" + sino));
            using var other = Site.LoggedIn();
            // The default login belongs to another company, so its save is refused and the sum
            // stays at 40.
            Assert.Equal("操作失败", Message(other.Post("Booking/SaveDetailData", ("list[0].CTN_ID", ctn), ("list[0].DetailList[0].PKGS", "1"))));
            Assert.Equal(40m, Convert.ToDecimal(Site.Sql("SELECT SUM(PKGS) FROM OP_CTN_DETAIL WHERE CTN_ID = @c", ("@c", ctn))));

            // The current MODIFYTIME must go back with the update; OrderTests shows that a stale
            // stamp is refused.
            var stamp = OrderTests.Field(site.GetText("Booking/ConfirmEdit?sino=" + sino), "MODIFYTIME");
            Assert.Equal("提交成功", Message(SaveSI(site, ordno, "Submit", "SIMB0001", sino, stamp)));
            Assert.Equal("Submit", OrderColumn("SISTATUS", ordno));
            Assert.Equal("ops@shipper.local", Site.Sql("SELECT SEND_TO FROM OP_SEND_MAIL WHERE TITLE LIKE '%SIMB0001%'"));
            // Send is used because only the unchanged status matters here, not the reply.
            other.Send(HttpMethod.Post, "Booking/ConfirmCancel", new FormUrlEncodedContent(new Dictionary<string, string> { ["sino"] = sino }));
            Assert.Equal("Submit", OrderColumn("SISTATUS", ordno));

            Assert.True(site.Post("Booking/ConfirmCancel", ("sino", sino)).GetProperty("Success").GetBoolean());
            Assert.Equal("Create", OrderColumn("SISTATUS", ordno));
            // A second cancel is refused because the status is already back at Create.
            Assert.Equal("只有已提交的截单才能撤销", Message(site.Post("Booking/ConfirmCancel", ("sino", sino))));
            Assert.True(site.Post("Booking/ConfirmDelete", ("sino", sino)).GetProperty("Success").GetBoolean());
            Assert.Equal("None", OrderColumn("SISTATUS", ordno));
        }

        [Fact]
        public void Second_instruction_rules_and_lists()
        {
            Site.NewCompany("13500000002", "pw");
            using var site = Site.LoggedIn("13500000002", "pw");
            // An empty email lets the submit below succeed with a message that no mail was sent.
            var ordno = ConfirmedOrder(site, email: "");
            var first = Sino(SaveSI(site, ordno, "Create", "SIMB1001"));
            // Passing no SINO creates a second instruction on the same order, submitted at once
            // with the bill number SIMB1002.
            Assert.Equal("提交成功，但订舱未填写邮箱，邮件未发送", Message(SaveSI(site, ordno, "Submit", "SIMB1002")));
            // A further new instruction may not reuse a bill number that another instruction
            // already holds.
            Assert.Equal("提单号已被其他截单使用", Message(SaveSI(site, ordno, "Create", "SIMB1002")));
            // The first instruction is still only Create, yet it cannot be deleted while another
            // instruction on the order is submitted.
            Assert.Equal("该订舱有已提交的截单，不能删除", Message(site.Post("Booking/ConfirmDelete", ("sino", first))));

            // The order of the returned rows is not relied on, so the bill numbers are sorted
            // before they are compared.
            Assert.Equal(new[] { "SIMB1001", "SIMB1002" }, site.Post("Booking/ConfirmListByOrder", ("ordno", ordno)).EnumerateArray()
                .Select(r => r.GetProperty("MBLNO").GetString()).OrderBy(m => m).ToArray());
            Assert.Contains("<table", site.GetText("Booking/ConfirmList"));
            var list = site.Post("Booking/ConfirmListData", ("MBLNO", "SIMB1002"), ("offset", "0"));
            Assert.Equal(1, list.GetProperty("Total").GetInt32());
            Assert.Equal("截单已提交", list.GetProperty("DataList")[0].GetProperty("BSSTATUS_NAME").GetString());
            // Descending by MBLNO puts SIMB1002 ahead of SIMB1001.
            var sorted = site.Post("Booking/ConfirmListData", ("sort", "MBLNO"), ("order", "desc"), ("offset", "0")).GetProperty("DataList");
            Assert.Equal("SIMB1002", sorted[0].GetProperty("MBLNO").GetString());

            var second = (string)Site.Sql("SELECT SINO FROM OP_SEAE_SI WHERE MBLNO = 'SIMB1002'");
            // Marking the first instruction Confirm in the table blocks cancelling the second one,
            // which was submitted.
            Site.Sql("UPDATE OP_SEAE_SI SET BSSTATUS = 'Confirm' WHERE SINO = @s", ("@s", first));
            Assert.Equal("该订舱已有确认的截单，不能撤销", Message(site.Post("Booking/ConfirmCancel", ("sino", second))));
        }

        [Fact]
        public void Containers_come_from_the_yard_server()
        {
            using var site = Site.LoggedIn();
            // Posts the bill number and the yard's name; the yard's stored code and login are what
            // the server then works with.
            JsonElement Yard(string mblno, string yard) => site.Post("Booking/GetYardData", ("mblno", mblno), ("yardname", yard));
            var found = Yard("COSU6200001", "青岛港堆场");
            Assert.True(found.GetProperty("Success").GetBoolean(), found.ToString());
            var list = found.GetProperty("List");
            Assert.Equal(2, list.GetArrayLength());
            Assert.Equal("CSNU1234565", list[0].GetProperty("CNTRNO").GetString());
            Assert.Equal(18500.5m, list[1].GetProperty("KGS").GetDecimal());
            // An unknown yard name and a known yard without a code are told apart by their
            // messages.
            Assert.Equal("未找到该堆场", Message(Yard("COSU6200001", "无此堆场")));
            Assert.Equal("该堆场未配置代码", Message(Yard("COSU6200001", "新堆场")));
            Assert.False(Yard("NOSUCHBL", "青岛港堆场").GetProperty("Success").GetBoolean());
            // Changing the stored password of the yard coded DGYD makes the next lookup, made
            // through the name 东港堆场, fail, and the yard server's own message comes back as
            // Message.
            Site.Sql("UPDATE INFO_YARD SET PASSWORD = 'changed' WHERE YARDCODE = 'DGYD'");
            Assert.Equal("wrong yard login", Message(Yard("MAEU7000001", "东港堆场")));
        }

        [Fact]
        public void Containers_come_from_an_excel_upload()
        {
            using var site = Site.LoggedIn();
            // The same assertions run for both formats; the upper-case .XLS name checks that the
            // extension is not matched case-sensitively.
            foreach (var (book, name) in new (IWorkbook, string)[] { (new XSSFWorkbook(), "ctn.xlsx"), (new HSSFWorkbook(), "ctn.XLS") })
            {
                var resp = Upload(site, Workbook(book, true), name);
                Assert.True(resp.GetProperty("Success").GetBoolean(), resp.ToString());
                var row = resp.GetProperty("List")[0];
                Assert.Equal("TGHU1234567", row.GetProperty("CNTRNO").GetString());
                Assert.Equal(9800.5m, row.GetProperty("KGS").GetDecimal());
                Assert.Equal(120, row.GetProperty("PKGS").GetInt32());
            }
            Assert.Equal("excel无数据！", Message(Upload(site, Workbook(new XSSFWorkbook(), false), "empty.xlsx")));
            // Bytes that are not a workbook, sent with a .csv name, get "参数错误".
            Assert.Equal("参数错误", Message(Upload(site, new byte[] { 1, 2, 3 }, "ctn.csv")));
        }
    }
}
