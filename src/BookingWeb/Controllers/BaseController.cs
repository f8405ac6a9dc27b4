/*
 * Base class for the UI controllers. Before each action, OnAuthentication does four things in
 * order: it answers 404 unless the route's client value names a row in Clients, records that id,
 * sets the UI culture from the lang value, and redirects to User/Login when the session has no
 * user, unless the action or controller allows anonymous access. InitCurrentUser and
 * InitCurrentCompany write the session keys that CurrentUser and CurrentCompany read back.
 */
using BookingWeb.DB;
using BookingWeb.DB.Model;
using BookingWeb.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;

namespace BookingWeb.Controllers
{
    /// <summary>
    /// 所有UI控制器的基类
    /// </summary>
    public class BaseController : Controller
    {
        /// <summary>
        /// 系统数据接口
        /// </summary>
        private BookingWeb.DB.BookingDB bookingDB = new BookingWeb.DB.BookingDB();

        /// <summary>
        /// 当前操作客户端
        /// </summary>
        protected string ClientId
        {
            get
            {
                // Null until OnAuthentication finds the route's client, and it stays null when
                // that request ends in 404.
                return _clientId;
            }
        }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        protected CurrentUser CurrentUser
        {
            get
            {
                if (this.Session["UserInfo"] != null)
                {
                    // Null when nobody has logged in; derived actions read CurrentUser.GID
                    // directly and count on the login redirect in OnAuthentication having stopped
                    // such requests.
                    return (CurrentUser)this.Session["UserInfo"];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 当前登录用户所属公司
        /// </summary>
        protected CurrentCompany CurrentCompany
        {
            get
            {
                if (this.Session["CompanyInfo"] != null)
                {
                    // Only InitCurrentCompany fills this key, and OnAuthentication checks UserInfo
                    // alone, so a session can hold a user but no company.
                    return (CurrentCompany)this.Session["CompanyInfo"];
                }
                else
                    return null;
            }
        }

        private string _clientId;

        protected void InitCurrentUser(SysUser user)
        {
            // Stores the converted object rather than the SysUser; the key must match the one read
            // by CurrentUser and tested in OnAuthentication.
            this.Session["UserInfo"] = user.AsCurrentUser();
        }

        protected void InitCurrentCompany(SysUser user)
        {
            this.Session["CompanyInfo"] = user.AsCurrentCompany();
        }

        protected override void OnAuthentication(AuthenticationContext filterContext)
        {
            base.OnAuthentication(filterContext);
            var clientId = filterContext.RouteData.Values["client"].ToString();

            //验证是否存在当前客户端。
            var client = this.bookingDB.Clients.FirstOrDefault(c => c.GID == clientId);
            //未找到相关的客户端
            if (client == null)
            {
                // Setting Result cancels the action, and returning here skips the language and
                // login steps.
                filterContext.Result = new HttpNotFoundResult();
                return;
            }

            //指定当前客户端
            _clientId = clientId;

            //当前使用的语言，如果没有Identification标识，表示中文
            var lang = filterContext.RouteData.Values["lang"];
            if (lang == null)
            {
                // When the route has no lang value, it is treated as cn, so the thread's UI
                // culture stays at the server default.
                lang = "cn";
            }
            //当不是中文的时候就设定到指定语言
            if (lang.ToString() != "cn")
            {
                // Only the UI culture changes, so resource lookups follow lang while parsing and
                // formatting keep the thread's CurrentCulture; for example, lang en gives the
                // specific culture en-US.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang.ToString());
            }

            //非匿名请求则验证SESSION登录状态
            if (this.Session["UserInfo"] == null)
            {
                if (!filterContext.ActionDescriptor.IsDefined(typeof(AllowAnonymousAttribute), true) &&
                    !filterContext.ActionDescriptor.ControllerDescriptor.IsDefined(typeof(AllowAnonymousAttribute), true))
                {
                    // Both the action and its controller are checked, with inheritance, and the
                    // return URL is the full request URL so login can come back here.
                    filterContext.Result = new RedirectResult( this.Url.Action("Login", "User", new { returnURL = this.Request.Url }));
                }
            }
        }

        /// <summary>
        /// Gathers every error message from all model-state entries, one per line; two failed
        /// fields with messages A and B give "A", newline, "B", newline and false, while a valid
        /// model gives an empty string and true.
        /// </summary>
        protected bool ValidData(out string message)
        {
            if (!ModelState.IsValid)
            {
                var messages = new System.Text.StringBuilder();
                foreach (var item in ModelState.Values)
                {
                    if (item.Errors.Count > 0)
                    {
                        foreach (var error in item.Errors)
                        {
                            messages.AppendLine(error.ErrorMessage);
                        }
                    }
                }
                message = messages.ToString();
                return false;
            }
            else
            {
                message = string.Empty;
                return true;
            }
        }
    }
}
