/*
 * Serves the home page views: Index fills the ViewBag with the current user's mobile, name,
 * company name and an admin flag, while Welcome returns its view without data.
 */
#region using

using System;
using System.Web;
using System.Web.Mvc;


#endregion

namespace BookingWeb.Controllers
{
    /// <summary>
    /// 主页控制器
    /// </summary>
    public class HomeController : BaseController
    {

        #region 视图 - Index

        /// <summary>
        /// 获取 - 主页视图
        /// </summary>
        public ActionResult Index()
        {
            ViewBag.Mobile = CurrentUser.MOBILE;
            ViewBag.Name = CurrentUser.NAME;
            // IsAdmin is true only when the user's GID equals the company's GID.
            ViewBag.IsAdmin = CurrentUser.GID == CurrentCompany.GID;
            ViewBag.CompanyName = CurrentCompany.COMPANY_NAME;

            return View();
        }
        #endregion

        #region 视图 - Welcome

        public ActionResult Welcome()
        {
            return View();
        }

        #endregion

    }
}
