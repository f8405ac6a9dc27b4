/*
 * Lets a user list, search and save text templates, with each query limited to the session user's
 * GID and a category string.
 */
using BookingWeb.DB;
using BookingWeb.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    public class TemplateController : BaseController
    {
        private BookingWeb.DB.BookingDB bookingDB = new BookingWeb.DB.BookingDB();

        [HttpGet]
        public ActionResult GetTemplates(string cate)
        {
            // Both the owner and the category must match, so another user's templates never
            // appear.
            var list = this.bookingDB.Templates.Where(t => t.UID == this.CurrentUser.GID && t.CATE == cate);
            return this.Json(list.AsListViewModelList(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// 根据关键字查询模板，返回给下拉列表
        /// </summary>
        /// <returns></returns>
        public ActionResult SuggestTemplate(string cate, string keyword)
        {
            var resp = new RespSuggest();
            var list = this.bookingDB.Templates.Where(t => t.UID == this.CurrentUser.GID && t.CATE == cate);
            if(!string.IsNullOrEmpty(keyword))
            {
                // Keeps names that contain keyword anywhere; a null or empty keyword returns the
                // whole category.
                list = list.Where(t => t.NAME.IndexOf(keyword) > -1);
            }
            resp.value = list.Select(t => new { NAME = t.NAME, CONTENT = t.CONTENT });
            // The code is 200 even when no template matches.
            resp.code = 200;
            return Json(resp, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SaveTemplate(TemplateSaveViewModel viewModel)
        {
            var template = viewModel.AsModel();
            // A fresh GID on every call, so saving the same name twice stores two rows.
            template.GID = Guid.NewGuid().ToString();
            template.UID = this.CurrentUser.GID;
            template.CREATE_TIME = DateTime.Now;
            this.bookingDB.Templates.Add(template);
            this.bookingDB.SaveChanges();
            // GET is allowed because the action carries no HttpPost attribute.
            return Json(new RespCommon() {
                Success = true,
                Message = Resources.LangAll.MsgSaveSuccess,
            }, JsonRequestBehavior.AllowGet);
        }
    }
}
