/*
 * Admin pages for listing, editing and saving SysClient rows. Each action first looks for the
 * session user's GID inside the managerId app setting and answers plain text to anyone not found.
 * By then the base class's client, language and login checks have already run.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    public class ManageController : BaseController
    {
        /// <summary>
        /// Read once for the life of the type; IndexOf passes when a GID occurs anywhere in this
        /// string, so several ids can share it.
        /// </summary>
        private static readonly string ManagerId = System.Configuration.ConfigurationManager.AppSettings["managerId"];

        private BookingWeb.DB.BookingDB bookingDB = new BookingWeb.DB.BookingDB();

        [HttpGet]
        public ActionResult ClientList()
        {
            if (ManagerId.IndexOf(this.CurrentUser.GID) == -1)
            {
                return Content("非管理员用户");
            }

            return View();
        }

        /// <summary>
        /// 读取客户端列表
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ClientListData(int offset = 0, int limit = 10)
        {
            if (ManagerId.IndexOf(this.CurrentUser.GID) == -1)
            {
                return Content("非管理员用户");
            }

            // Ordered by CODE so pages don't overlap; unlike LogData, no total count is returned.
            var clientList = this.bookingDB.Clients.OrderBy(c => c.CODE).Skip(offset).Take(limit).ToList();
            return Json(clientList);
        }

        [HttpGet]
        public ActionResult ClientEdit(string gid)
        {
            if (ManagerId.IndexOf(this.CurrentUser.GID) == -1)
            {
                return Content("非管理员用户");
            }

            // An unknown gid passes a null model to the view.
            var model = this.bookingDB.Clients.FirstOrDefault(c => c.GID == gid);
            return View(model);
        }

        [HttpPost]
        public ActionResult ClientSave(DB.Model.SysClient model)
        {
            if (ManagerId.IndexOf(this.CurrentUser.GID) == -1)
            {
                return Content("非管理员用户");
            }

            var client = this.bookingDB.Clients.FirstOrDefault(c => c.GID == model.GID);
            // Only existing clients are updated; this action never inserts.
            if (client == null)
            {
                return Json(new
                {
                    Success = false,
                    Message = Resources.LangAll.MsgOptFail
                });
            }
            // Every editable column is overwritten from the posted form, so a field the form omits
            // binds as null, 0 or false and replaces the stored value; for example, SMTP_PORT
            // becomes 0. The entity is tracked, so SaveChanges writes these changes back as an
            // update.
            client.NAME = model.NAME;
            client.CODE = model.CODE;
            client.URL = model.URL;
            client.BANK_NAME_RMB = model.BANK_NAME_RMB;
            client.BANK_ACCOUNT_RMB = model.BANK_ACCOUNT_RMB;
            client.BANK_NAME_USD = model.BANK_NAME_USD;
            client.BANK_ACCOUNT_USD = model.BANK_ACCOUNT_USD;
            client.ADDRESS = model.ADDRESS;
            client.TEL = model.TEL;
            client.REMARK = model.REMARK;
            client.EMAIL = model.EMAIL;
            client.SMTP_SERVER = model.SMTP_SERVER;
            client.SMTP_PORT = model.SMTP_PORT;
            client.SMTP_SSL = model.SMTP_SSL;
            client.MAIL_ACCOUNT = model.MAIL_ACCOUNT;
            client.MAIL_PASSWORD = model.MAIL_PASSWORD;
            this.bookingDB.SaveChanges();
            return Json(new
            {
                Success = true,
                Message = "保存成功"
            });
        }
    }
}
