/*
 * Smoke tests for login, session checks and client routing; each test opens its own Site session
 * against the running site.
 */
using System.Net;

namespace BookingWeb.Tests
{
    public class StartTests
    {
        [Fact]
        public void Seeded_user_logs_in_and_opens_home()
        {
            using var site = Site.LoggedIn();
            var home = site.GetText("Home/Index");
            // The home page has to show the seeded admin's details, which proves the login cookie
            // was kept.
            Assert.Contains("张经理", home);
            Assert.Contains("青岛示例进出口有限公司", home);
        }

        [Fact]
        public void Wrong_password_is_refused_and_home_needs_a_session()
        {
            using var site = new Site();
            var resp = site.Post("User/Login", ("mobile", Site.AdminMobile), ("password", "wrong"));
            Assert.False(resp.GetProperty("Success").GetBoolean());
            var home = site.Get("Home/Index");
            // This session never logged in, so the home page redirects to the client's login page.
            Assert.Equal(HttpStatusCode.Redirect, home.StatusCode);
            Assert.Contains("/DEMO/User/Login", home.Headers.Location.ToString());
        }

        [Fact]
        public void Unknown_client_answers_404()
        {
            using var site = new Site();
            // The leading slash skips the DEMO prefix, so the unknown client segment is sent as
            // written.
            Assert.Equal(HttpStatusCode.NotFound, site.Get("/NOPE/User/Login").StatusCode);
        }
    }
}
