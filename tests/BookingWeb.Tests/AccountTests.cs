using System.Net;
using System.Net.Http;

namespace BookingWeb.Tests
{
    public class AccountTests
    {
        private static string Message(System.Text.Json.JsonElement resp) => resp.GetProperty("Message").GetString();

        [Fact]
        public void Registration_refuses_bad_forms_and_sends_an_sms_code()
        {
            using var site = new Site();
            Assert.Equal(HttpStatusCode.OK, site.Get("User/Regist").StatusCode);
            var captcha = site.Get("Common/GetCaptcha");
            Assert.Equal("image/jpeg", captcha.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, captcha.Content.ReadAsByteArrayAsync().Result[..2]);

            var sent = site.Post("Common/GetMobileCode", ("mobile", "13700000001"));
            Assert.True(sent.GetProperty("Success").GetBoolean());
            Assert.Matches("^[0-9]{4}$", Site.SmsCode("13700000001"));
            Assert.Equal("获取验证码过于频繁，请稍后再试", Message(site.Post("Common/GetMobileCode", ("mobile", "13700000001"))));
            Assert.False(site.Post("Common/GetMobileCode", ("mobile", "")).GetProperty("Success").GetBoolean());

            (string, string)[] Form(string mobile, string name) => new[] { ("NAME", name), ("MOBILE", mobile), ("PASSWORD", "pw"),
                ("COMPANY_NAME", "新公司"), ("Captcha", "no-such-text"), ("MobileCode", Site.SmsCode("13700000001")) };
            Assert.Equal("请输入姓名\n", Message(site.Post("User/Regist", Form("13700000001", ""))).Replace("\r", ""));
            Assert.Equal("该手机号已注册", Message(site.Post("User/Regist", Form(Site.AdminMobile, "甲"))));
            Assert.Equal("图形验证码错误", Message(site.Post("User/Regist", Form("13700000001", "甲"))));
            Assert.Null(Site.Sql("SELECT GID FROM SYS_USER WHERE MOBILE = @m", ("@m", "13700000001")));
        }

        [Fact]
        public void Login_by_code_opens_home_and_logout_ends_the_session()
        {
            using var other = new Site();
            var code = other.Post("User/Login", ("mobile", Site.AdminMobile), ("password", Site.AdminPassword), ("withCode", "true"));
            using var site = new Site();
            var landed = site.Get("User/LoginRedirect?code=" + Message(code));
            Assert.Equal(HttpStatusCode.Redirect, landed.StatusCode);
            Assert.Contains("张经理", site.GetText("Home/Index"));
            Assert.Equal(HttpStatusCode.Redirect, site.Get("User/Logout").StatusCode);
            Assert.Equal(HttpStatusCode.Redirect, site.Get("Home/Index").StatusCode);
            Assert.Contains("/User/Login", new Site().Get("User/LoginRedirect?code=unknown").Headers.Location.ToString());
        }

        [Fact]
        public void Password_is_retrieved_with_the_sms_code()
        {
            Site.NewCompany("13700000002", "old");
            using var site = new Site();
            Assert.Equal(HttpStatusCode.OK, site.Get("User/Retrieve").StatusCode);
            site.Post("Common/GetMobileCode", ("mobile", "13700000002"));
            Assert.Equal("短信验证码错误", Message(site.Post("User/Retrieve", ("mobile", "13700000002"), ("mobileCode", "x"), ("password", "new"))));
            Assert.Equal("用户不存在", Message(site.Post("User/Retrieve", ("mobile", "13799999999"), ("mobileCode", "x"), ("password", "new"))));
            var ok = site.Post("User/Retrieve", ("mobile", "13700000002"), ("mobileCode", Site.SmsCode("13700000002")), ("password", "new"));
            Assert.True(ok.GetProperty("Success").GetBoolean());
            Site.LoggedIn("13700000002", "new").Dispose();
        }

        [Fact]
        public void Identification_takes_a_licence_image()
        {
            var gid = Site.NewCompany("13700000003", "pw", "NotIndent");
            using var site = Site.LoggedIn("13700000003", "pw");
            var png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            HttpContent Upload(string name) => new MultipartFormDataContent { { new StringContent("91370200X"), "companyCode" },
                { new StringContent("青岛"), "address" }, { new ByteArrayContent(png), "file", name } };
            Assert.Equal("图片格式不正确，请上传jpg、jpeg、png、gif或bmp", Message(site.Post("User/IdentiSubmit", Upload("licence.txt"))));
            var ok = site.Post("User/IdentiSubmit", Upload("licence.png"));
            Assert.True(ok.GetProperty("Success").GetBoolean(), Message(ok));
            Assert.Contains("认证中", site.GetText("User/Identification"));
            Assert.Equal(png, site.Get("User/ViewIdentifyImg").Content.ReadAsByteArrayAsync().Result);
            Assert.Equal(HttpStatusCode.Redirect, new Site().Get("User/ViewIdentifyImg?uid=" + gid).StatusCode);
            using var other = Site.LoggedIn();
            Assert.Equal(HttpStatusCode.NotFound, other.Get("User/ViewIdentifyImg?uid=" + gid).StatusCode);
        }

        [Fact]
        public void Sub_accounts_are_added_edited_and_follow_their_parent()
        {
            var parent = Site.NewCompany("13700000004", "pw");
            using var site = Site.LoggedIn("13700000004", "pw");
            Assert.Contains("<table", site.GetText("User/AccountList"));
            Assert.Equal("请输入姓名\n请输入密码\n请输入邮箱\n", Message(site.Post("User/AccountSave", ("MOBILE", "13700000005"))).Replace("\r", ""));
            Assert.Equal("子账号添加成功", Message(site.Post("User/AccountSave", ("NAME", "子一"), ("MOBILE", "13700000005"), ("PASSWORD", "s1"), ("EMAIL", "s@x.y"))));
            var list = site.Post("User/AccountList", ("offset", "0"), ("limit", "10"));
            Assert.Equal(1, list.GetProperty("Total").GetInt32());
            var row = list.GetProperty("Data")[0];
            Assert.Equal("启用", row.GetProperty("STATUS").GetString());
            Assert.Equal("子账号保存成功", Message(site.Post("User/AccountSave", ("GID", row.GetProperty("GID").GetString()), ("NAME", "子二"),
                ("MOBILE", "13700000005"), ("PASSWORD", "s2"), ("EMAIL", "s@x.y"))));

            using var sub = Site.LoggedIn("13700000005", "s2");
            var home = sub.GetText("Home/Index");
            Assert.Contains("子二", home);
            Assert.Contains("测试公司13700000004", home);

            Site.Sql("UPDATE SYS_USER SET STATUS = 'Disable' WHERE GID = @g", ("@g", parent));
            Assert.Equal("账号已被禁用", Message(new Site().Post("User/Login", ("mobile", "13700000005"), ("password", "s2"))));
        }

        [Fact]
        public void Own_information_mobile_and_password_change()
        {
            Site.NewCompany("13700000006", "pw");
            using var site = Site.LoggedIn("13700000006", "pw");
            Assert.Contains("value=\"测试13700000006\"", site.GetText("User/EditInfo"));
            site.Post("User/SaveInfo", ("name", "新名字"), ("email", "n@x.y"), ("tel", "0532-1"));
            Assert.Contains("value=\"新名字\"", site.GetText("User/EditInfo"));

            site.Post("Common/GetMobileCode", ("mobile", "13700000007"));
            Assert.Equal("短信验证码错误", Message(site.Post("User/ChangeMobile", ("newMobile", "13700000007"), ("mobileCode", "0"))));
            Assert.True(site.Post("User/ChangeMobile", ("newMobile", "13700000007"), ("mobileCode", Site.SmsCode("13700000007"))).GetProperty("Success").GetBoolean());
            Assert.True(site.Post("User/ChangePassword", ("newPwd", "pw2")).GetProperty("Success").GetBoolean());
            Site.LoggedIn("13700000007", "pw2").Dispose();
        }
    }
}
