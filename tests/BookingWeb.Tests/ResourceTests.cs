/*
 * Checks that the reply's language follows the route: the default route answers in Chinese, and
 * the /DEMO/en/ prefix answers in English, including the texts for required fields.
 */
namespace BookingWeb.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void Messages_follow_the_language_of_the_route()
        {
            using var site = new Site();
            var cn = site.Post("User/Login", ("mobile", Site.AdminMobile), ("password", "wrong"));
            // The same wrong password is sent through both routes, so only the language of the
            // message can differ.
            var en = site.Post("/DEMO/en/User/Login", ("mobile", Site.AdminMobile), ("password", "wrong"));
            Assert.Equal("手机号或密码错误", cn.GetProperty("Message").GetString());
            Assert.Equal("Wrong mobile number or password", en.GetProperty("Message").GetString());
        }

        [Fact]
        public void Required_field_texts_come_from_the_resources()
        {
            using var site = new Site();
            // Only NAME is sent, so the mobile and company-name messages appear and the name
            // message does not.
            var resp = site.Post("/DEMO/en/User/Regist", ("NAME", "x"));
            Assert.False(resp.GetProperty("Success").GetBoolean());
            var msg = resp.GetProperty("Message").GetString();
            Assert.Contains("Please enter a valid mobile number", msg);
            Assert.Contains("Please enter the company name", msg);
            Assert.DoesNotContain("Please enter your name", msg);
        }
    }
}
