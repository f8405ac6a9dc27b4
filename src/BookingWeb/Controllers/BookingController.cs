/*
 * Handles a company's sea booking orders and the confirmation records created from them. Orders
 * are keyed by ORDNO and confirmations by SINO, and both keep their containers in the Ctns table.
 * Pages are served through view, copy, save or submit, cancel and delete actions, plus paged list
 * endpoints. Saving writes the record, rewrites its containers, rebuilds the CNTRTOTAL summary,
 * upserts or adds status-log rows, and on submit queues a row in SendMails. Confirmations can only
 * be started from an order whose BSSTATUS is Confirm, and confirmation saves also move the parent
 * order's SISTATUS. Further actions forward requests to the client's remote dispatch API and a
 * configured yard service, and read container rows from uploaded Excel files.
 */
using BookingWeb.DB;
using BookingWeb.DB.Model;
using BookingWeb.Helper;
using BookingWeb.Models;
using DotNet4.Utilities;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    /// <summary>
    /// Most lookups add CORPID == CurrentCompany.GID to the query, so a company reaches only its
    /// own orders and confirmations. Actions that use First rather than FirstOrDefault throw when
    /// no row matches.
    /// </summary>
    public class BookingController : BaseController
    {
        /// <summary>
        /// One context per controller instance, so rows loaded during an action are tracked, and
        /// each SaveChanges writes every pending add, edit and removal together. Its Ctns set holds
        /// order containers under the order's ORDNO and confirmation containers under the
        /// confirmation's SINO, both stored in the ORDNO column.
        /// </summary>
        private BookingDB bookingDB = new BookingDB();
        /// <summary>
        /// Used only by GetYardData, to find a yard by its short name.
        /// </summary>
        private InfoDB infoDB = new InfoDB();

        /// <summary>
        /// Builds the order edit page. An unidentified company gets the CannotBooking view instead.
        /// An existing order is loaded with its containers, closing-time text, confirm-button flag
        /// and a status timeline. A blank ordno gives a new form with default bill fields.
        /// </summary>
        public ActionResult Order(string ordno)
        {
            OrderEditViewModel viewModel = null;
            if (CurrentCompany.IDENTIFICATION_STATE != UserIdentiState.Indentified.ToString())
            {
                // The flag is true when the company's GID equals the current user's GID, and it is
                // the only value passed to CannotBooking.
                ViewBag.IsAdmin = CurrentCompany.GID == CurrentUser.GID;
                return View("CannotBooking");
            }
            if (!string.IsNullOrEmpty(ordno))
            {
                // The company filter makes another company's ORDNO behave like a missing one, and
                // either case returns plain text rather than the edit view.
                var dbOrder = bookingDB.Orders.FirstOrDefault(o => o.ORDNO == ordno && o.CORPID == CurrentCompany.GID);
                if (dbOrder == null) { return Content(Resources.LangAll.MsgViewDataNotExist); }
                viewModel = dbOrder.AsEditViewModel();
                viewModel.CtrnList = bookingDB.Ctns.Where(c => c.ORDNO == ordno).AsOrderEditViewModelList();
                // ts.Days and ts.Hours are TimeSpan components, so minutes are dropped. For
                // example, a closing time 30 hours and 20 minutes ahead shows "1" days and "6"
                // hours through MsgRemainClosingShow. A passed closing time shows the elapsed time
                // through MsgExpireClosingShow instead.
                if (dbOrder.CLOSEDOCDATE.HasValue)
                {
                    if (dbOrder.CLOSEDOCDATE.Value > DateTime.Now)
                    {
                        TimeSpan ts = dbOrder.CLOSEDOCDATE.Value - DateTime.Now;
                        ViewBag.CLOSEDOCDATE = dbOrder.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgRemainClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                    }
                    else
                    {
                        TimeSpan ts = DateTime.Now - dbOrder.CLOSEDOCDATE.Value;
                        ViewBag.CLOSEDOCDATE = dbOrder.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgExpireClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                    }
                }
                // The confirm button is offered only while the booking itself is confirmed and the
                // order's SISTATUS has not yet reached Confirm.
                if (dbOrder.BSSTATUS == OrderStatus.Confirm.ToString()
                    && dbOrder.SISTATUS != OrderConfirmStatus.Confirm.ToString())
                {
                    ViewBag.ShowConfirmBtn = true;
                }
                // logQuery is deferred, so each FirstOrDefault below runs its own query against
                // the order's status rows. Each of the six statuses found sets a flag and a
                // formatted time for the timeline.
                var logQuery = bookingDB.StatusLogs.Where(l => l.RELATIVE_ID == viewModel.ORDNO);
                var saveLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.OrderSave.ToString());
                if (saveLog != null)
                {
                    ViewBag.StaOrderSave = true;
                    ViewBag.StaOrderSaveTime = saveLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
                var submitLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.OrderSubmit.ToString());
                if (submitLog != null)
                {
                    ViewBag.StaOrderSubmit = true;
                    ViewBag.StaOrderSubmitTime = submitLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
                var confirmLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.OrderConfirm.ToString());
                if (confirmLog != null)
                {
                    ViewBag.StaOrderConfirm = true;
                    ViewBag.StaOrderConfirmTime = confirmLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
                var confirmSaveLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.ConfirmSave.ToString());
                if (confirmSaveLog != null)
                {
                    ViewBag.StaConfirmSave = true;
                    ViewBag.StaConfirmSaveTime = confirmSaveLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
                var confirmSubmitLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.ConfirmSubmit.ToString());
                if (confirmSubmitLog != null)
                {
                    ViewBag.StaConfirmSubmit = true;
                    ViewBag.StaConfirmSubmitTime = confirmSubmitLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
                var confirmConfirmLog = logQuery.FirstOrDefault(l => l.STATUS == OrderLogStatus.ConfirmConfirm.ToString());
                if (confirmConfirmLog != null)
                {
                    ViewBag.StaConfirmConfirm = true;
                    ViewBag.StaConfirmConfirmTime = confirmConfirmLog.OP_TIME.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            else
            {
                // A blank form starts with these bill defaults, and OrderSave sees the empty ORDNO
                // as a new order.
                viewModel = new OrderEditViewModel();
                viewModel.MARKS = "N.M";
                viewModel.BLFRT = "FREIGHT PREPAID";
                viewModel.NOBILL = "THREE";
                viewModel.COPYNOBILLL = "ONE";
            }
            return View(viewModel);
        }

        /// <summary>
        /// Reopens an existing order as a new one. Clearing ORDNO and ORDERNO makes OrderSave take
        /// its add path and generate both again, and BSSTATUS goes back to Create. Containers are
        /// copied too; OrderSave gives them new CTN_ID values. First throws when the source order
        /// is not the company's.
        /// </summary>
        public ActionResult Copy(string srcORDNO)
        {
            var dbOrder = bookingDB.Orders.First(o => o.ORDNO == srcORDNO && o.CORPID == CurrentCompany.GID);
            var viewModel = dbOrder.AsEditViewModel();
            viewModel.CtrnList = bookingDB.Ctns.Where(c => c.ORDNO == srcORDNO).AsOrderEditViewModelList();
            viewModel.ORDNO = string.Empty;
            viewModel.BSSTATUS = OrderStatus.Create.ToString();
            viewModel.ORDERNO = string.Empty;

            return View("Order", viewModel);
        }

        /// <summary>
        /// A blank ORDNO creates the order, and anything else updates it. Containers are then
        /// replaced, CNTRTOTAL rebuilt and status rows written. When BSSTATUS says Submit, a mail
        /// row is queued for the client. The JSON reply carries the URL to reopen the order.
        /// </summary>
        [HttpPost]
        public ActionResult OrderSave(OrderEditViewModel viewModel)
        {
            OP_SEAE_ORDER dbOrder = null;
            bool isAdd = false;
            if (string.IsNullOrWhiteSpace(viewModel.ORDNO))
            {
                isAdd = true;
                // ORDNO is the GUID key used by every other table, and ORDERNO is the readable
                // code built by GenOrderCode from the client code and today's date.
                viewModel.ORDNO = Guid.NewGuid().ToString();
                viewModel.ORDERNO = GenOrderCode();
                dbOrder = viewModel.AsModel();
                dbOrder.CORPID = CurrentCompany.GID;
                dbOrder.USERID = CurrentUser.GID;
                dbOrder.BSDATE = DateTime.Today;
                dbOrder.SISTATUS = OrderConfirmStatus.None.ToString();
                dbOrder.CREATETIME = DateTime.Now;
                dbOrder.INPUTBY = CurrentUser.NAME;
                // A default MODIFYTIME is stored as null, so the concurrency check in the update
                // branch is skipped until the first edit sets a real time.
                if (dbOrder.MODIFYTIME == default(DateTime)) { dbOrder.MODIFYTIME = null; }
                bookingDB.Orders.Add(dbOrder);
            }
            else
            {
                dbOrder = bookingDB.Orders.First(o => o.ORDNO == viewModel.ORDNO && o.CORPID == CurrentCompany.GID);
                // The form echoes the Ticks of the MODIFYTIME it loaded. If the stored value has
                // moved since then, another save happened in between, and this one is refused
                // before any change is applied.
                if (dbOrder.MODIFYTIME != null && dbOrder.MODIFYTIME.Value.Ticks != viewModel.MODIFYTIME)
                {
                    return Json(new RespCommon { Success = false, Message = Resources.LangAll.MsgDataSaveByOther });
                }
                viewModel.AsModel(dbOrder);
                dbOrder.MODIFYTIME = DateTime.Now;
            }
            //ctn
            bookingDB.Ctns.RemoveRange(bookingDB.Ctns.Where(c => c.ORDNO == viewModel.ORDNO));
            // Containers are replaced rather than merged: all old rows for this ORDNO are queued
            // for removal above, and every posted row is added with a fresh CTN_ID, so container
            // ids change on each save.
            var ctnList = viewModel.CtrnList.AsModelList();
            ctnList.ForEach(c =>
            {
                c.CTN_ID = Guid.NewGuid().ToString();
                c.ORDNO = viewModel.ORDNO;
                bookingDB.Ctns.Add(c);
            });
            //CNTRTOTAL
            var cntrTotalStrs = viewModel.CtrnList.Select(c => string.Format("{0}*{1}", c.CTNALL, c.CTNNUM));
            // For example, rows (20GP, 2) and (40HQ, 1) give "20GP*2 / 40HQ*1". An empty container
            // list gives an empty string.
            dbOrder.CNTRTOTAL = string.Join(" / ", cntrTotalStrs);
            // Writes the order and containers first, so the status rows below are saved in a
            // second SaveChanges.
            bookingDB.SaveChanges();
            // Read after the form values were applied, so the posted BSSTATUS decides whether this
            // call counts as a submit.
            var isSubmit = dbOrder.BSSTATUS == OrderStatus.Submit.ToString();
            //日志
            if ((isAdd) || (!isAdd && !isSubmit))
            {
                // The condition reduces to isAdd or not submitted, so an order submitted on its
                // first save gets both a save entry and a submit entry. An existing order saved as
                // Submit skips the save entry.
                LogHelper.Log(OpLogModule.Order, OpLogType.Save, dbOrder.ORDNO, dbOrder.MBLNO, JsonConvert.SerializeObject(viewModel));
                var strSaveSta = OrderLogStatus.OrderSave.ToString();
                // There is one OrderSave row per order: it is created once and afterwards only its
                // time and user are refreshed.
                var dbStatusLog = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSaveSta);
                if (dbStatusLog == null)
                {
                    dbStatusLog = new OP_STATUS_LOG();
                    dbStatusLog.GID = Guid.NewGuid().ToString();
                    dbStatusLog.RELATIVE_ID = viewModel.ORDNO;
                    dbStatusLog.STATUS = strSaveSta;
                    bookingDB.StatusLogs.Add(dbStatusLog);
                }
                dbStatusLog.OP_TIME = DateTime.Now;
                dbStatusLog.OP_USER = CurrentUser.NAME;
            }
            // Unlike the save row, a new OrderSubmit row is added on every submit. CancelSubmit
            // removes only the first one it finds.
            if (isSubmit)
            {
                var strSubmitSta = OrderLogStatus.OrderSubmit.ToString();
                LogHelper.Log(OpLogModule.Order, OpLogType.Submit, dbOrder.ORDNO, dbOrder.MBLNO, JsonConvert.SerializeObject(viewModel));
                var statusLog = new OP_STATUS_LOG();
                statusLog.GID = Guid.NewGuid().ToString();
                statusLog.OP_TIME = DateTime.Now;
                statusLog.OP_USER = CurrentUser.NAME;
                statusLog.RELATIVE_ID = viewModel.ORDNO;
                statusLog.STATUS = strSubmitSta;
                bookingDB.StatusLogs.Add(statusLog);
            }
            bookingDB.SaveChanges();

            //发送邮件
            if (isSubmit)
            {
                // The notice goes to the email on the company's client row, and nothing is sent
                // here. The row is stored with status Create for whatever reads SendMails. First
                // throws when the company's CLIENT_ID has no client row.
                var dbClient = bookingDB.Clients.First(c => c.GID == CurrentCompany.CLIENT_ID);
                if (!string.IsNullOrEmpty(dbClient.EMAIL))
                {
                    // A missing ETD leaves an empty slot in the title and body instead of failing.
                    string strDate = dbOrder.ETD == null ? string.Empty : dbOrder.ETD.Value.ToString("yyyy-MM-dd");
                    var dbSendMail = new OP_SEND_MAIL();
                    dbSendMail.GID = Guid.NewGuid().ToString();
                    dbSendMail.SEND_TO = dbClient.EMAIL;
                    // The title joins company, order code, vessel, ETD, container summary and
                    // discharge port with "|" separators.
                    dbSendMail.TITLE = CurrentCompany.COMPANY_NAME + " 提交订舱：" + dbOrder.ORDERNO
                        + "|" + dbOrder.VESSEL
                        + "|" + strDate
                        + "|" + dbOrder.CNTRTOTAL
                        + "|" + dbOrder.PORTDISCHARGE;
                    dbSendMail.BODY = "订舱公司：" + CurrentCompany.COMPANY_NAME
                        + "\r\n订舱编号：" + dbOrder.ORDERNO
                        + "\r\nETD：" + strDate
                        + "\r\n船公司：" + dbOrder.VESSEL
                        + "\r\n箱型箱量：" + dbOrder.CNTRTOTAL
                        + "\r\n卸货港：" + dbOrder.PORTDISCHARGE
                        + "\r\n操作人：" + CurrentUser.NAME + " " + CurrentUser.MOBILE;
                    dbSendMail.CREATE_TIME = DateTime.Now;
                    dbSendMail.STATUS = SendMailStatus.Create.ToString();
                    dbSendMail.CLIENT_ID = CurrentCompany.CLIENT_ID;
                    bookingDB.SendMails.Add(dbSendMail);
                    bookingDB.SaveChanges();
                }
            }
            // The reply message differs for submit and plain save, and the URL reopens the order
            // by its GUID key.
            var result = new RespRedirect();
            result.Success = true;
            result.Message = isSubmit ? Resources.LangAll.MsgSubmitSuccess : Resources.LangAll.MsgSaveSuccess;
            result.Url = Url.Action("Order", new { ordno = dbOrder.ORDNO });
            return Json(result);
        }

        /// <summary>
        /// Only a submitted order can be pulled back. It returns to Create, an Cancel entry is
        /// logged with a snapshot of the order and containers, and the first OrderSubmit status row
        /// is removed. Any other status returns MsgCannotCancelStatus.
        /// </summary>
        [HttpPost]
        public ActionResult CancelSubmit(string ordno)
        {
            var result = new RespCommon();
            var dbOrder = bookingDB.Orders.First(o => o.ORDNO == ordno && o.CORPID == CurrentCompany.GID);
            if (dbOrder.BSSTATUS == OrderStatus.Submit.ToString())
            {
                dbOrder.BSSTATUS = OrderStatus.Create.ToString();
                // The status change is saved before the snapshot is built, so the logged JSON
                // already shows Create.
                bookingDB.SaveChanges();
                var viewModel = dbOrder.AsEditViewModel();
                viewModel.CtrnList = bookingDB.Ctns.Where(c => c.ORDNO == ordno).AsOrderEditViewModelList();
                LogHelper.Log(OpLogModule.Order, OpLogType.Cancel, ordno, dbOrder.MBLNO, JsonConvert.SerializeObject(viewModel));
                var strSubmitSta = OrderLogStatus.OrderSubmit.ToString();
                var log = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSubmitSta);
                if (log != null)
                {
                    bookingDB.StatusLogs.Remove(log);
                    bookingDB.SaveChanges();
                }
                result.Success = true;
                result.Message = Resources.LangAll.MsgOptSuccess;
            }
            else
            {
                result.Success = false;
                result.Message = Resources.LangOrder.MsgCannotCancelStatus;
            }
            return Json(result);
        }

        /// <summary>
        /// Allowed only for orders in Create or Back. The order is removed together with its
        /// containers, its status rows and its Logs entries whose BillNO equals the ORDNO, all in
        /// one SaveChanges. A missing order or any other status returns MsgOptFail.
        /// </summary>
        [HttpPost]
        public ActionResult OrderDelete(string ordno)
        {
            var result = new RespCommon();
            var order = bookingDB.Orders.FirstOrDefault(o => o.ORDNO == ordno && o.CORPID == CurrentCompany.GID);
            if (order != null && (order.BSSTATUS == OrderStatus.Create.ToString()
                || order.BSSTATUS == OrderStatus.Back.ToString()))
            {
                bookingDB.Orders.Remove(order);
                bookingDB.Ctns.RemoveRange(bookingDB.Ctns.Where(c => c.ORDNO == ordno));
                bookingDB.StatusLogs.RemoveRange(bookingDB.StatusLogs.Where(c => c.RELATIVE_ID == ordno));
                bookingDB.Logs.RemoveRange(bookingDB.Logs.Where(c => c.BillNO == ordno));
                bookingDB.SaveChanges();
                result.Success = true;
                result.Message = Resources.LangAll.MsgOptSuccess;
            }
            else
            {
                result.Success = false;
                result.Message = Resources.LangAll.MsgOptFail;
            }
            return Json(result);
        }

        /// <summary>
        /// Returns only the page; rows come from OrderListData.
        /// </summary>
        public ActionResult OrderList()
        {
            return View();
        }

        /// <summary>
        /// Filters the company's orders, sorts them, and returns one page with the total count.
        /// Each row carries its confirmations. offset is the number of rows skipped and limit the
        /// page size.
        /// </summary>
        [HttpPost]
        public ActionResult OrderListData(ReqOrderList req, int offset = 0, int limit = 10, string sort = "", string order = "asc")
        {
            var query = bookingDB.Orders.Where(o => o.CORPID == CurrentCompany.GID);
            if (!string.IsNullOrWhiteSpace(req.MBLNO))
            {
                query = query.Where(o => o.MBLNO == req.MBLNO);
            }
            if (!string.IsNullOrWhiteSpace(req.ETD_START))
            {
                // DateTime.Parse throws on text it cannot read, and nothing here catches it. The
                // bounds are inclusive at both ends.
                var dtStart = DateTime.Parse(req.ETD_START);
                query = query.Where(o => o.ETD >= dtStart);
            }
            if (!string.IsNullOrWhiteSpace(req.ETD_END))
            {
                var dtEnd = DateTime.Parse(req.ETD_END);
                query = query.Where(o => o.ETD <= dtEnd);
            }
            if (!string.IsNullOrWhiteSpace(req.VESSEL))
            {
                req.VESSEL = req.VESSEL.ToLower();
                // The search term is lowered first, so the filter matches case-insensitively
                // anywhere in the vessel name, for example "msc" inside "MSC ANNA".
                query = query.Where(o => o.VESSEL.ToLower().IndexOf(req.VESSEL) > -1);
            }
            if (!string.IsNullOrWhiteSpace(req.VOYNO))
            {
                req.VOYNO = req.VOYNO.ToLower();
                query = query.Where(o => o.VOYNO.ToLower().IndexOf(req.VOYNO) > -1);
            }
            if (!string.IsNullOrWhiteSpace(req.SISTATUS))
            {
                // "NOT" keeps orders whose confirmation status is None or Create, and "YES" keeps
                // Submit or Confirm. Any other non-blank value applies no filter.
                if (req.SISTATUS == "NOT")
                {
                    var strSiStaNone = OrderConfirmStatus.None.ToString();
                    var strSiStaCreate = OrderConfirmStatus.Create.ToString();
                    query = query.Where(o => o.SISTATUS == strSiStaNone || o.SISTATUS == strSiStaCreate);
                }
                else if (req.SISTATUS == "YES")
                {
                    var strSiStaSubmit = OrderConfirmStatus.Submit.ToString();
                    var strSiStaConfirm = OrderConfirmStatus.Confirm.ToString();
                    query = query.Where(o => o.SISTATUS == strSiStaSubmit || o.SISTATUS == strSiStaConfirm);
                }
            }
            // Any order value other than "asc" (case-insensitive) sorts descending. BSSTATUS_NAME
            // sorts by the raw BSSTATUS column. An unknown sort name falls back to newest
            // CREATETIME first, in either direction.
            if (!string.IsNullOrWhiteSpace(sort) && !string.IsNullOrWhiteSpace(order))
            {
                if (order.ToLower() == "asc")
                {
                    if (sort.ToUpper() == "CARRIER") { query = query.OrderBy(o => o.CARRIER); }
                    else if (sort.ToUpper() == "YARD") { query = query.OrderBy(o => o.YARD); }
                    else if (sort.ToUpper() == "CNTRTOTAL") { query = query.OrderBy(o => o.CNTRTOTAL); }
                    else if (sort.ToUpper() == "PORTLOAD") { query = query.OrderBy(o => o.PORTLOAD); }
                    else if (sort.ToUpper() == "PORTDISCHARGE") { query = query.OrderBy(o => o.PORTDISCHARGE); }
                    else if (sort.ToUpper() == "CONTRACTNO") { query = query.OrderBy(o => o.CONTRACTNO); }
                    else if (sort.ToUpper() == "VESSEL") { query = query.OrderBy(o => o.VESSEL); }
                    else if (sort.ToUpper() == "VOYNO") { query = query.OrderBy(o => o.VOYNO); }
                    else if (sort.ToUpper() == "MBLNO") { query = query.OrderBy(o => o.MBLNO); }
                    else if (sort.ToUpper() == "ETD") { query = query.OrderBy(o => o.ETD); }
                    else if (sort.ToUpper() == "BSSTATUS_NAME") { query = query.OrderBy(o => o.BSSTATUS); }
                    else { query = query.OrderByDescending(o => o.CREATETIME); }
                }
                else
                {
                    // Same column map as the ascending branch, with descending order.
                    if (sort.ToUpper() == "CARRIER") { query = query.OrderByDescending(o => o.CARRIER); }
                    else if (sort.ToUpper() == "YARD") { query = query.OrderByDescending(o => o.YARD); }
                    else if (sort.ToUpper() == "CNTRTOTAL") { query = query.OrderByDescending(o => o.CNTRTOTAL); }
                    else if (sort.ToUpper() == "PORTLOAD") { query = query.OrderByDescending(o => o.PORTLOAD); }
                    else if (sort.ToUpper() == "PORTDISCHARGE") { query = query.OrderByDescending(o => o.PORTDISCHARGE); }
                    else if (sort.ToUpper() == "CONTRACTNO") { query = query.OrderByDescending(o => o.CONTRACTNO); }
                    else if (sort.ToUpper() == "VESSEL") { query = query.OrderByDescending(o => o.VESSEL); }
                    else if (sort.ToUpper() == "VOYNO") { query = query.OrderByDescending(o => o.VOYNO); }
                    else if (sort.ToUpper() == "MBLNO") { query = query.OrderByDescending(o => o.MBLNO); }
                    else if (sort.ToUpper() == "ETD") { query = query.OrderByDescending(o => o.ETD); }
                    else if (sort.ToUpper() == "BSSTATUS_NAME") { query = query.OrderByDescending(o => o.BSSTATUS); }
                    else { query = query.OrderByDescending(o => o.CREATETIME); }
                }
            }
            else
            {
                // Without both sort and order, newest orders come first.
                query = query.OrderByDescending(o => o.CREATETIME);
            }

            // The count runs on the filtered query before paging, so Total covers every match. For
            // example, offset 20 and limit 10 then return matches 21 to 30.
            var totalCount = query.Count();
            var dbList = query.Skip(offset).Take(limit).ToList();
            var data = new RespPageData();
            data.Total = totalCount;
            var dataList = dbList.AsListViewModelList();
            data.DataList = dataList;
            // Runs one confirmation query per row on the page, so with limit 10 that is up to 10
            // extra queries.
            dataList.ForEach(x => x.ConfirmList = bookingDB.Confirms.Where(c => c.ORDNO == x.ORDNO).AsListViewModelList());
            return Json(data);
        }

        /// <summary>
        /// Starts a new confirmation form from a confirmed order, copying the order's fields and
        /// setting the status to Create. The model carries no container list. Orders in any other
        /// status return MsgOrderNotConfirm, and a blank ordno returns MsgInvalidParam.
        /// </summary>
        public ActionResult Confirm(string ordno)
        {
            ConfirmEditViewModel viewModel = null;
            if (!string.IsNullOrEmpty(ordno))
            {
                // First throws when the order is not the company's, instead of returning a
                // message.
                var dbOrder = bookingDB.Orders.First(o => o.ORDNO == ordno && o.CORPID == CurrentCompany.GID);
                if (dbOrder.BSSTATUS == OrderStatus.Confirm.ToString())
                {
                    viewModel = dbOrder.AsConfirmEditViewModel();
                    viewModel.BSSTATUS = OrderConfirmStatus.Create.ToString();
                    if (dbOrder.CLOSEDOCDATE.HasValue)
                    {
                        if (dbOrder.CLOSEDOCDATE.Value > DateTime.Now)
                        {
                            TimeSpan ts = dbOrder.CLOSEDOCDATE.Value - DateTime.Now;
                            ViewBag.CLOSEDOCDATE = dbOrder.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                            ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgRemainClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                        }
                        else
                        {
                            TimeSpan ts = DateTime.Now - dbOrder.CLOSEDOCDATE.Value;
                            ViewBag.CLOSEDOCDATE = dbOrder.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                            ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgExpireClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                        }
                    }
                    return View(viewModel);
                }
                else
                {
                    return Content(Resources.LangConfirm.MsgOrderNotConfirm);
                }
            }
            else
            {
                return Content(Resources.LangAll.MsgInvalidParam);
            }
        }

        /// <summary>
        /// Reopens a saved confirmation in the Confirm view. Its containers are read under the
        /// SINO, and ClosingDateExpire tells the view whether the closing time has passed. A blank
        /// sino returns MsgInvalidParam, and an unknown one throws from First.
        /// </summary>
        public ActionResult ConfirmEdit(string sino)
        {
            ConfirmEditViewModel viewModel = null;
            if (!string.IsNullOrEmpty(sino))
            {
                var dbConfirm = bookingDB.Confirms.First(o => o.SINO == sino && o.CORPID == CurrentCompany.GID);
                viewModel = dbConfirm.AsEditViewModel();
                viewModel.CtrnList = bookingDB.Ctns.Where(c => c.ORDNO == sino).AsConfirmEditViewModelList();
                if (dbConfirm.CLOSEDOCDATE.HasValue)
                {
                    if (dbConfirm.CLOSEDOCDATE.Value > DateTime.Now)
                    {
                        TimeSpan ts = dbConfirm.CLOSEDOCDATE.Value - DateTime.Now;
                        ViewBag.CLOSEDOCDATE = dbConfirm.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgRemainClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                    }
                    else
                    {
                        TimeSpan ts = DateTime.Now - dbConfirm.CLOSEDOCDATE.Value;
                        ViewBag.CLOSEDOCDATE = dbConfirm.CLOSEDOCDATE.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        ViewBag.RemainTimeClosing = string.Format(Resources.LangOrder.MsgExpireClosingShow, ts.Days.ToString(), ts.Hours.ToString());
                    }
                }
                // The flag is false when no closing date is set, so an undated confirmation never
                // counts as expired.
                if (dbConfirm.CLOSEDOCDATE.HasValue && dbConfirm.CLOSEDOCDATE.Value < DateTime.Now)
                {
                    ViewBag.ClosingDateExpire = true;
                }
                else
                {
                    ViewBag.ClosingDateExpire = false;
                }
                return View("Confirm", viewModel);
            }
            else
            {
                return Content(Resources.LangAll.MsgInvalidParam);
            }
        }

        /// <summary>
        /// Adds or updates a confirmation, merges its containers and rebuilds CNTRTOTAL. It then
        /// moves the parent order's SISTATUS according to its sibling confirmations, writes status
        /// rows on the order's ORDNO, and on submit queues a mail. The reply URL opens ConfirmEdit.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmSave(ConfirmEditViewModel viewModel)
        {
            RespRedirect result = new RespRedirect();

            // The query matches on MBLNO alone. A confirmation with the same MBLNO and a different
            // SINO blocks the save, while the record's own SINO passes, so re-saving keeps its
            // number.
            if (!string.IsNullOrEmpty(viewModel.MBLNO))
            {
                var dbConfirmCheck =
                    bookingDB.Confirms.FirstOrDefault(c => c.MBLNO == viewModel.MBLNO);
                if (dbConfirmCheck != null && dbConfirmCheck.SINO != viewModel.SINO)
                {
                    result.Success = false;
                    result.Message = Resources.LangConfirm.ValidInputMBLNO_REPEAT;
                    return Json(result);
                }
            }

            OP_SEAE_SI dbConfirm = null;
            bool isAdd = false;
            // A new confirmation takes the order's CLOSEDOCDATE rather than a posted one. First
            // throws if ORDNO does not name one of the company's orders.
            if (string.IsNullOrWhiteSpace(viewModel.SINO))
            {
                //这里订舱表肯定已经有了，不考虑为null的情况
                var srcOrder = bookingDB.Orders.First(o => o.ORDNO == viewModel.ORDNO && o.CORPID == CurrentCompany.GID);
                isAdd = true;
                viewModel.SINO = Guid.NewGuid().ToString();
                dbConfirm = viewModel.AsModel();
                dbConfirm.CORPID = CurrentCompany.GID;
                dbConfirm.USERID = CurrentUser.GID;
                dbConfirm.BSDATE = DateTime.Today;
                dbConfirm.CREATETIME = DateTime.Now;
                dbConfirm.INPUTBY = CurrentUser.NAME;
                if (dbConfirm.MODIFYTIME == default(DateTime)) { dbConfirm.MODIFYTIME = null; }
                dbConfirm.CLOSEDOCDATE = srcOrder.CLOSEDOCDATE;
                bookingDB.Confirms.Add(dbConfirm);
            }
            else
            {
                dbConfirm = bookingDB.Confirms.First(o => o.SINO == viewModel.SINO && o.CORPID == CurrentCompany.GID);
                // The same Ticks comparison as OrderSave, refusing the save when the stored
                // MODIFYTIME changed after the form loaded.
                if (dbConfirm.MODIFYTIME != null && dbConfirm.MODIFYTIME.Value.Ticks != viewModel.MODIFYTIME)
                {
                    return Json(new RespCommon { Success = false, Message = Resources.LangAll.MsgDataSaveByOther });
                }
                viewModel.AsModel(dbConfirm);
                dbConfirm.MODIFYTIME = DateTime.Now;
            }

            //ctn
            var dbCtnList = bookingDB.Ctns.Where(c => c.ORDNO == viewModel.SINO).ToList();
            // Containers are merged by CTN_ID. Stored rows missing from the posted list are
            // removed, matching rows are updated in place and keep their ids, and posted rows with
            // no match are added with a new id under the SINO.
            dbCtnList.ForEach(dbCtn =>
            {
                if (viewModel.CtrnList.FirstOrDefault(c => c.CTN_ID == dbCtn.CTN_ID) == null)
                {
                    bookingDB.Ctns.Remove(dbCtn);
                }
            });
            viewModel.CtrnList.ForEach(ctn =>
            {
                // Every confirmation container counts as one box. TEU comes from the first two
                // characters of the type: "20GP" gives 1 and "40HQ" or "45..." gives 2. Types such
                // as "HQ", or anything shorter than two characters, leave TEU as posted.
                ctn.CTNNUM = 1;
                var ctnType = ctn.CTNALL != null && ctn.CTNALL.Length >= 2 ? ctn.CTNALL.Substring(0, 2) : string.Empty;
                if (ctnType == "20") { ctn.TEU = ctn.CTNNUM; }
                else if (ctnType == "40" || ctnType == "45") { ctn.TEU = ctn.CTNNUM * 2; }
                // Matched against the list loaded before removals, so a posted CTN_ID that exists
                // in the database is updated, not duplicated.
                var dbCtn = dbCtnList.FirstOrDefault(c => c.CTN_ID == ctn.CTN_ID);
                if (dbCtn != null)
                {
                    ctn.AsModel(dbCtn);
                }
                else
                {
                    var newCtn = ctn.AsModel();
                    newCtn.CTN_ID = Guid.NewGuid().ToString();
                    newCtn.ORDNO = viewModel.SINO;
                    bookingDB.Ctns.Add(newCtn);
                }
            });
            //CNTRTOTAL
            var cntrTotalStrs = viewModel.CtrnList.Select(c => string.Format("{0}*{1}", c.CTNALL, c.CTNNUM));
            // Since each row's count is 1, three boxes give for example "20GP*1 / 20GP*1 /
            // 40HQ*1", one entry per box.
            dbConfirm.CNTRTOTAL = string.Join(" / ", cntrTotalStrs);

            //订舱单
            var confirmCount = bookingDB.Confirms.Count(c => c.ORDNO == viewModel.ORDNO && c.SINO != viewModel.SINO);
            // confirmCount, computed just above, counts the order's other confirmations. Zero
            // means this one is the only one, which decides how the order's SISTATUS moves below.
            var dbOrder = bookingDB.Orders.First(o => o.ORDNO == viewModel.ORDNO && o.CORPID == CurrentCompany.GID);
            // Taken after the form values were applied, so the posted BSSTATUS decides the submit
            // path.
            var isSubmit = dbConfirm.BSSTATUS == OrderConfirmStatus.Submit.ToString();
            //日志
            if ((isAdd) || (!isAdd && !isSubmit))
            {
                // Both branches upsert a single ConfirmSave row on the order's ORDNO. Only the
                // sole confirmation, when it creates that row, also moves the order's SISTATUS to
                // Create.
                LogHelper.Log(OpLogModule.Confirm, OpLogType.Save, dbConfirm.SINO, dbConfirm.MBLNO, JsonConvert.SerializeObject(viewModel));
                //订舱单
                var strSaveSta = OrderLogStatus.ConfirmSave.ToString();
                if (confirmCount == 0)
                {
                    var dbStatusLog = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSaveSta);
                    if (dbStatusLog == null)
                    {
                        dbStatusLog = new OP_STATUS_LOG();
                        dbStatusLog.GID = Guid.NewGuid().ToString();
                        dbStatusLog.RELATIVE_ID = viewModel.ORDNO;
                        dbStatusLog.STATUS = strSaveSta;
                        bookingDB.StatusLogs.Add(dbStatusLog);
                        dbOrder.SISTATUS = OrderConfirmStatus.Create.ToString();
                    }
                    dbStatusLog.OP_TIME = DateTime.Now;
                    dbStatusLog.OP_USER = CurrentUser.NAME;
                }
                else
                {
                    var dbStatusLog = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSaveSta);
                    if (dbStatusLog == null)
                    {
                        dbStatusLog = new OP_STATUS_LOG();
                        dbStatusLog.GID = Guid.NewGuid().ToString();
                        dbStatusLog.RELATIVE_ID = viewModel.ORDNO;
                        dbStatusLog.STATUS = strSaveSta;
                        bookingDB.StatusLogs.Add(dbStatusLog);
                    }
                    dbStatusLog.OP_TIME = DateTime.Now;
                    dbStatusLog.OP_USER = CurrentUser.NAME;
                }
            }
            // Saves the confirmation, containers and save status before the submit bookkeeping.
            bookingDB.SaveChanges();

            if (isSubmit)
            {
                // Submit writes a ConfirmSubmit row and may move the order to Submit, depending on
                // the order's other confirmations.
                LogHelper.Log(OpLogModule.Confirm, OpLogType.Submit, dbConfirm.SINO, dbConfirm.MBLNO, JsonConvert.SerializeObject(viewModel));
                //订舱单
                var strSubmitSta = OrderLogStatus.ConfirmSubmit.ToString();
                // As the only confirmation, each submit adds a fresh ConfirmSubmit row, sets the
                // order to Submit and stamps SUBMITDATE.
                if (confirmCount == 0)
                {
                    var statusLog = new OP_STATUS_LOG();
                    statusLog.GID = Guid.NewGuid().ToString();
                    statusLog.RELATIVE_ID = viewModel.ORDNO;
                    statusLog.STATUS = strSubmitSta;
                    statusLog.OP_TIME = DateTime.Now;
                    statusLog.OP_USER = CurrentUser.NAME;
                    bookingDB.StatusLogs.Add(statusLog);
                    dbOrder.SISTATUS = OrderConfirmStatus.Submit.ToString();
                    dbConfirm.SUBMITDATE = DateTime.Now;
                }
                else
                {
                    var strConfirmStatusSave = OrderConfirmStatus.Create.ToString();
                    var strConfirmStatusReject = OrderConfirmStatus.Reject.ToString();
                    // With siblings, the order moves to Submit only when no other confirmation is
                    // still Create or Reject. For example, with three confirmations and one still
                    // in Create, submitting a second stamps its SUBMITDATE but leaves the order's
                    // SISTATUS unchanged.
                    var savecount = bookingDB.Confirms.Count(c => c.ORDNO == viewModel.ORDNO && c.SINO != viewModel.SINO && (c.BSSTATUS == strConfirmStatusSave || c.BSSTATUS == strConfirmStatusReject));
                    if (savecount == 0)
                    {
                        // In this branch the ConfirmSubmit row is upserted, so repeated submits
                        // across siblings keep a single row.
                        var statusLog = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSubmitSta);
                        if (statusLog == null)
                        {
                            statusLog = new OP_STATUS_LOG();
                            statusLog.GID = Guid.NewGuid().ToString();
                            statusLog.RELATIVE_ID = viewModel.ORDNO;
                            statusLog.STATUS = strSubmitSta;
                            statusLog.OP_TIME = DateTime.Now;
                            statusLog.OP_USER = CurrentUser.NAME;
                            bookingDB.StatusLogs.Add(statusLog);
                        }
                        statusLog.OP_TIME = DateTime.Now;
                        statusLog.OP_USER = CurrentUser.NAME;
                        dbOrder.SISTATUS = OrderConfirmStatus.Submit.ToString();
                        dbConfirm.SUBMITDATE = DateTime.Now;
                    }
                    else
                    {
                        dbConfirm.SUBMITDATE = DateTime.Now;
                    }
                }
                bookingDB.SaveChanges();
            }
            // Runs whether or not the submit block already saved, and is harmless when nothing is
            // pending.
            bookingDB.SaveChanges();

            //发送邮件
            if (isSubmit)
            {
                // This mail goes to the EMAIL on the parent order, unlike OrderSave, which uses
                // the client row. CLIENT_ID still records the company's own client.
                if (!string.IsNullOrEmpty(dbOrder.EMAIL))
                {
                    string strDate = dbConfirm.ETD == null ? string.Empty : dbConfirm.ETD.Value.ToString("yyyy-MM-dd");
                    var dbSendMail = new OP_SEND_MAIL();
                    dbSendMail.GID = Guid.NewGuid().ToString();
                    dbSendMail.SEND_TO = dbOrder.EMAIL;
                    dbSendMail.TITLE = CurrentCompany.COMPANY_NAME + " 提交截单：" + dbConfirm.MBLNO
                        + "|" + dbConfirm.VESSEL
                        + "|" + strDate
                        + "|" + dbConfirm.CNTRTOTAL
                        + "|" + dbConfirm.PORTDISCHARGE;
                    dbSendMail.BODY = "订舱公司：" + CurrentCompany.COMPANY_NAME
                        + "\r\n订舱编号：" + dbConfirm.ORDERNO
                        + "\r\n提单号：" + dbConfirm.MBLNO
                        + "\r\nETD：" + strDate
                        + "\r\n船公司：" + dbConfirm.VESSEL
                        + "\r\n箱型箱量：" + dbConfirm.CNTRTOTAL
                        + "\r\n卸货港：" + dbConfirm.PORTDISCHARGE
                        + "\r\n操作人：" + CurrentUser.NAME + " " + CurrentUser.MOBILE;
                    dbSendMail.CREATE_TIME = DateTime.Now;
                    dbSendMail.STATUS = SendMailStatus.Create.ToString();
                    dbSendMail.CLIENT_ID = CurrentCompany.CLIENT_ID;//发送给本公司
                    bookingDB.SendMails.Add(dbSendMail);
                    bookingDB.SaveChanges();
                }
            }
            result.Success = true;
            if (isSubmit)
            {
                // With no order email the save still succeeds, and the message says the mail was
                // not sent.
                if (string.IsNullOrEmpty(dbOrder.EMAIL))//邮件为空
                {
                    result.Message = Resources.LangConfirm.MsgConfirmSuccessMailNotSend;
                }
                else
                {
                    result.Message = Resources.LangAll.MsgSubmitSuccess;
                }
            }
            else
            {
                result.Message = Resources.LangAll.MsgSaveSuccess;
            }
            // Points the page back at ConfirmEdit, so a new confirmation reopens under its
            // generated SINO.
            result.Url = Url.Action("ConfirmEdit", new { sino = dbConfirm.SINO });
            return Json(result);
        }

        /// <summary>
        /// Only a submitted confirmation can be pulled back, and only while no confirmation of the
        /// same order is already Confirm. It then returns to Create, the parent order's SISTATUS
        /// goes back to Create, and the first ConfirmSubmit row on the order is removed.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmCancel(string sino)
        {
            var result = new RespCommon();
            var dbConfirm = bookingDB.Confirms.First(o => o.SINO == sino && o.CORPID == CurrentCompany.GID);
            if (dbConfirm.BSSTATUS == OrderConfirmStatus.Submit.ToString())
            {
                var strConfirmStatusConfirm = OrderConfirmStatus.Confirm.ToString();
                // Counts every confirmation of the order including this one, which is in Submit
                // and so adds nothing.
                var confirmed = bookingDB.Confirms.Count(c => c.BSSTATUS == strConfirmStatusConfirm && c.ORDNO == dbConfirm.ORDNO);
                if (confirmed > 0)
                {
                    result.Success = false;
                    result.Message = Resources.LangConfirm.MsgCannotCancelWithConfirm;
                    return Json(result);
                }

                dbConfirm.BSSTATUS = OrderConfirmStatus.Create.ToString();
                // Looked up by ORDNO alone; the confirmation was already matched to the company
                // above.
                var dbOrder = bookingDB.Orders.First(o => o.ORDNO == dbConfirm.ORDNO);
                dbOrder.SISTATUS = OrderConfirmStatus.Create.ToString();

                // The snapshot built here is what the Cancel log entry records.
                var viewModel = dbConfirm.AsEditViewModel();
                viewModel.CtrnList = bookingDB.Ctns.Where(c => c.ORDNO == sino).AsConfirmEditViewModelList();
                LogHelper.Log(OpLogModule.Confirm, OpLogType.Cancel, sino, dbConfirm.MBLNO, JsonConvert.SerializeObject(viewModel));

                var strSubmitSta = OrderLogStatus.ConfirmSubmit.ToString();
                var log = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == viewModel.ORDNO && sl.STATUS == strSubmitSta);
                if (log != null)
                {
                    bookingDB.StatusLogs.Remove(log);
                }
                bookingDB.SaveChanges();
                result.Success = true;
                result.Message = Resources.LangAll.MsgOptSuccess;
            }
            else
            {
                result.Success = false;
                result.Message = Resources.LangConfirm.MsgCannotCancelStatus;
            }
            return Json(result);
        }

        /// <summary>
        /// Allowed for confirmations in Create or Reject. Because &amp;&amp; binds tighter than ||,
        /// the test reads as (found and Create) or (found and Reject). A missing confirmation or
        /// any other status returns MsgOptFail.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmDelete(string sino)
        {
            var result = new RespCommon();
            var confirm = bookingDB.Confirms.FirstOrDefault(o => o.SINO == sino && o.CORPID == CurrentCompany.GID);
            var strSaveSta = OrderLogStatus.ConfirmSave.ToString();
            if (confirm != null && confirm.BSSTATUS == OrderConfirmStatus.Create.ToString()
                || confirm != null && confirm.BSSTATUS == OrderConfirmStatus.Reject.ToString())
            {
                var otherSICount = bookingDB.Confirms.Count(c => c.ORDNO == confirm.ORDNO && c.SINO != confirm.SINO);
                // When this is the order's last confirmation, its containers and logs go with it,
                // the order's ConfirmSave status row is removed and the order's SISTATUS returns
                // to None.
                if (otherSICount == 0)//删除只剩自己，删除整个截单并改变订舱状态
                {
                    bookingDB.Confirms.Remove(confirm);
                    //remove
                    bookingDB.Ctns.RemoveRange(bookingDB.Ctns.Where(c => c.ORDNO == confirm.SINO));
                    bookingDB.Logs.RemoveRange(bookingDB.Logs.Where(c => c.BillNO == confirm.SINO));
                    var dbStatusLog = bookingDB.StatusLogs.FirstOrDefault(sl => sl.RELATIVE_ID == confirm.ORDNO && sl.STATUS == strSaveSta);
                    if (dbStatusLog != null)
                    {
                        bookingDB.StatusLogs.Remove(dbStatusLog);
                    }
                    var dbOrder = bookingDB.Orders.First(o => o.ORDNO == confirm.ORDNO);
                    dbOrder.SISTATUS = OrderConfirmStatus.None.ToString();
                }
                else
                {
                    // With siblings left, deletion is refused while any of them is Submit.
                    // Otherwise only this confirmation's own rows go, and the order's status and
                    // status rows stay as they are.
                    var strConfirmStatusSubmit = OrderConfirmStatus.Submit.ToString();
                    var submitStaCount = bookingDB.Confirms.Count(c => c.ORDNO == confirm.ORDNO && c.BSSTATUS == strConfirmStatusSubmit && c.SINO != confirm.SINO);
                    if (submitStaCount > 0)
                    {
                        result.Success = false;
                        result.Message = Resources.LangConfirm.MsgCannotDeleteWithSubmit;
                        return Json(result);
                    }
                    //remove
                    bookingDB.Confirms.Remove(confirm);
                    bookingDB.Ctns.RemoveRange(bookingDB.Ctns.Where(c => c.ORDNO == confirm.SINO));
                    bookingDB.Logs.RemoveRange(bookingDB.Logs.Where(c => c.BillNO == confirm.SINO));
                }

                bookingDB.SaveChanges();
                result.Success = true;
                result.Message = Resources.LangAll.MsgOptSuccess;
            }
            else
            {
                result.Success = false;
                result.Message = Resources.LangAll.MsgOptFail;
            }
            return Json(result);
        }

        /// <summary>
        /// Returns only the page; rows come from ConfirmListData.
        /// </summary>
        public ActionResult ConfirmList()
        {
            return View();
        }

        /// <summary>
        /// Same filtering, sorting and paging as OrderListData, over the company's confirmations.
        /// There is no SISTATUS filter and no per-row sub-list.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmListData(ReqConfirmList req, int offset = 0, int limit = 10, string sort = "", string order = "asc")
        {
            var query = bookingDB.Confirms.Where(o => o.CORPID == CurrentCompany.GID);
            if (!string.IsNullOrWhiteSpace(req.MBLNO))
            {
                query = query.Where(o => o.MBLNO == req.MBLNO);
            }
            if (!string.IsNullOrWhiteSpace(req.ETD_START))
            {
                // DateTime.Parse throws on unreadable text, and nothing here catches it.
                var dtStart = DateTime.Parse(req.ETD_START);
                query = query.Where(o => o.ETD >= dtStart);
            }
            if (!string.IsNullOrWhiteSpace(req.ETD_END))
            {
                var dtEnd = DateTime.Parse(req.ETD_END);
                query = query.Where(o => o.ETD <= dtEnd);
            }
            if (!string.IsNullOrWhiteSpace(req.VESSEL))
            {
                req.VESSEL = req.VESSEL.ToLower();
                query = query.Where(o => o.VESSEL.ToLower().IndexOf(req.VESSEL) > -1);
            }
            if (!string.IsNullOrWhiteSpace(req.VOYNO))
            {
                req.VOYNO = req.VOYNO.ToLower();
                query = query.Where(o => o.VOYNO.ToLower().IndexOf(req.VOYNO) > -1);
            }
            if (!string.IsNullOrWhiteSpace(sort) && !string.IsNullOrWhiteSpace(order))
            {
                if (order.ToLower() == "asc")
                {
                    if (sort.ToUpper() == "CARRIER") { query = query.OrderBy(o => o.CARRIER); }
                    else if (sort.ToUpper() == "YARD") { query = query.OrderBy(o => o.YARD); }
                    else if (sort.ToUpper() == "CNTRTOTAL") { query = query.OrderBy(o => o.CNTRTOTAL); }
                    else if (sort.ToUpper() == "PORTLOAD") { query = query.OrderBy(o => o.PORTLOAD); }
                    else if (sort.ToUpper() == "PORTDISCHARGE") { query = query.OrderBy(o => o.PORTDISCHARGE); }
                    else if (sort.ToUpper() == "CONTRACTNO") { query = query.OrderBy(o => o.CONTRACTNO); }
                    else if (sort.ToUpper() == "VESSEL") { query = query.OrderBy(o => o.VESSEL); }
                    else if (sort.ToUpper() == "VOYNO") { query = query.OrderBy(o => o.VOYNO); }
                    else if (sort.ToUpper() == "MBLNO") { query = query.OrderBy(o => o.MBLNO); }
                    else if (sort.ToUpper() == "ETD") { query = query.OrderBy(o => o.ETD); }
                    else if (sort.ToUpper() == "BSSTATUS_NAME") { query = query.OrderBy(o => o.BSSTATUS); }
                    else { query = query.OrderByDescending(o => o.CREATETIME); }
                }
                else
                {
                    if (sort.ToUpper() == "CARRIER") { query = query.OrderByDescending(o => o.CARRIER); }
                    else if (sort.ToUpper() == "YARD") { query = query.OrderByDescending(o => o.YARD); }
                    else if (sort.ToUpper() == "CNTRTOTAL") { query = query.OrderByDescending(o => o.CNTRTOTAL); }
                    else if (sort.ToUpper() == "PORTLOAD") { query = query.OrderByDescending(o => o.PORTLOAD); }
                    else if (sort.ToUpper() == "PORTDISCHARGE") { query = query.OrderByDescending(o => o.PORTDISCHARGE); }
                    else if (sort.ToUpper() == "CONTRACTNO") { query = query.OrderByDescending(o => o.CONTRACTNO); }
                    else if (sort.ToUpper() == "VESSEL") { query = query.OrderByDescending(o => o.VESSEL); }
                    else if (sort.ToUpper() == "VOYNO") { query = query.OrderByDescending(o => o.VOYNO); }
                    else if (sort.ToUpper() == "MBLNO") { query = query.OrderByDescending(o => o.MBLNO); }
                    else if (sort.ToUpper() == "ETD") { query = query.OrderByDescending(o => o.ETD); }
                    else if (sort.ToUpper() == "BSSTATUS_NAME") { query = query.OrderByDescending(o => o.BSSTATUS); }
                    else { query = query.OrderByDescending(o => o.CREATETIME); }
                }
            }
            else
            {
                query = query.OrderByDescending(o => o.CREATETIME);
            }

            // Total is counted before Skip and Take so the pager sees every match.
            var totalCount = query.Count();
            var dbList = query.Skip(offset).Take(limit).ToList();
            var data = new RespPageData();
            data.Total = totalCount;
            data.DataList = dbList.AsListViewModelList();

            return Json(data);
        }

        /// <summary>
        /// Returns every confirmation of one order for the company, unpaged.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmListByOrder(string ordno)
        {
            var data = bookingDB.Confirms.Where(c => c.ORDNO == ordno && c.CORPID == CurrentCompany.GID).AsListViewModelList();
            return Json(data);
        }

        /// <summary>
        /// Shows a confirmation's containers, each with its detail lines, alongside the
        /// confirmation's HSCODE, MARKS and DESCRIPTION.
        /// </summary>
        [HttpGet]
        public ActionResult CtnDetail(string sino)
        {
            var ctnList = bookingDB.Ctns.Where(c => c.ORDNO == sino).ToList().AsCtnListDetailViewModelList();
            // One detail query per container.
            ctnList.ForEach(c => c.DetailList = bookingDB.CtnDetails.Where(d => d.CTN_ID == c.CTN_ID).AsEditViewModelList());
            ViewBag.CtnList = ctnList;

            var sidata = bookingDB.Confirms.First(c => c.SINO == sino && c.CORPID == CurrentCompany.GID);
            // The same three fields are passed both as one JSON string and as separate values.
            ViewBag.SiObject = JsonConvert.SerializeObject(new { HSCODE = sidata.HSCODE, MARKS = sidata.MARKS, DESCRIPTION = sidata.DESCRIPTION });

            ViewBag.HSCODE = sidata.HSCODE;
            ViewBag.MARKS = sidata.MARKS;
            ViewBag.DESCRIPTION = sidata.DESCRIPTION;

            return View();
        }

        /// <summary>
        /// Replaces the detail lines of each posted container. A container whose CTN_ID is not in a
        /// confirmation of the current company stops the whole request with MsgOptFail.
        /// </summary>
        [HttpPost]
        public ActionResult SaveDetailData(List<OpCtnListDetailViewModel> list)
        {
            var result = new RespCommon();
            var corpId = CurrentCompany.GID;
            foreach (var ctn in list)
            {
                //只能保存本公司截单的箱子
                if (!bookingDB.Ctns.Any(c => c.CTN_ID == ctn.CTN_ID && bookingDB.Confirms.Any(s => s.SINO == c.ORDNO && s.CORPID == corpId)))
                {
                    // Returning here skips SaveChanges, so removals queued for earlier containers
                    // in the list are not written by this call.
                    result.Success = false;
                    result.Message = Resources.LangAll.MsgOptFail;
                    return Json(result);
                }
                // Details are replaced rather than merged: old lines are removed, and every posted
                // line is added with a new GID.
                bookingDB.CtnDetails.RemoveRange(bookingDB.CtnDetails.Where(d => d.CTN_ID == ctn.CTN_ID));
                foreach (var detail in ctn.DetailList)
                {
                    var model = detail.AsModel();
                    model.GID = Guid.NewGuid().ToString();
                    model.CTN_ID = ctn.CTN_ID;
                    bookingDB.CtnDetails.Add(model);
                }
            }
            // A single SaveChanges writes all containers' detail changes together.
            bookingDB.SaveChanges();
            result.Success = true;
            result.Message = Resources.LangAll.MsgSaveSuccess;
            return Json(result);
        }

        //运抵同步
        [HttpGet]
        public ActionResult OpSeaeList()
        {
            // Returns only the page; its rows come from the POST overload.
            return View();
        }

        /// <summary>
        /// Forwards a paged search to the dispatch API at the client's URL and returns the remote
        /// body unchanged. The remote side is identified by an encrypted UserData header, not by a
        /// login.
        /// </summary>
        [HttpPost]
        public ActionResult OpSeaeList(string condition, int offset = 0, int limit = 20)
        {
            var dbClient = bookingDB.Clients.First(c => c.GID == CurrentCompany.CLIENT_ID);
            // Only company carries a value, taken from INFO_CLIENT; the other fields are sent
            // empty. The JSON is encrypted with the dispatchApiEncryptKey setting.
            var userData = new { username = "", userpass = "", company = CurrentCompany.INFO_CLIENT, isweb = "" };
            var key = System.Configuration.ConfigurationManager.AppSettings["dispatchApiEncryptKey"];
            var strEncrypUserData = EncryptHandler.Encrypt(key, JsonConvert.SerializeObject(userData));

            var httpHelper = new HttpHelper();
            var headers = new WebHeaderCollection();
            headers.Add("UserData", strEncrypUserData);

            var item = new HttpItem()
            {
                URL = dbClient.URL + string.Format("/dispatch/main/GetSaleOpSeaeList?start={0}&limit={1}&condition={2}&sort=&order=&hasNoFee=false", offset, limit, HttpUtility.UrlEncode(condition)),
                Encoding = null,
                Host = dbClient.URL.Replace("http://", ""),
                UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)",
                Accept = "gzip, deflate",
                ContentType = "application/x-www-form-urlencoded",
                Method = "GET",
                Header = headers
            };
            // The remote response is returned as plain content, so its format is whatever the
            // dispatch API sends.
            var result = httpHelper.GetHtml(item);
            return Content(result.Html);
        }

        /// <summary>
        /// Renders the fee page with the business number and the client row; the rows come from
        /// OpFeeListData.
        /// </summary>
        [HttpGet]
        public ActionResult OpFeeList(string BSNO)
        {
            var dbClient = bookingDB.Clients.First(c => c.GID == CurrentCompany.CLIENT_ID);
            ViewBag.BSNO = BSNO;
            ViewBag.Client = dbClient;
            return View();
        }

        /// <summary>
        /// Reads the fee list for one business number from the client's dispatch API, using the
        /// same encrypted UserData header as OpSeaeList, and returns the body unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult OpFeeListData(string BSNO, string sort = "", string order = "")
        {
            var dbClient = bookingDB.Clients.First(c => c.GID == CurrentCompany.CLIENT_ID);
            var userData = new { username = "", userpass = "", company = CurrentCompany.INFO_CLIENT, isweb = "" };
            var key = System.Configuration.ConfigurationManager.AppSettings["dispatchApiEncryptKey"];
            var strEncrypUserData = EncryptHandler.Encrypt(key, JsonConvert.SerializeObject(userData));

            var httpHelper = new HttpHelper();
            var headers = new WebHeaderCollection();
            headers.Add("UserData", strEncrypUserData);

            var item = new HttpItem()
            {
                URL = dbClient.URL + "/dispatch/main/GetFeeList?BSNO=" + HttpUtility.UrlEncode(BSNO) + "&sort=&order=",
                Encoding = null,
                Host = dbClient.URL.Replace("http://", ""),
                UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)",
                Accept = "gzip, deflate",
                ContentType = "application/x-www-form-urlencoded",
                Method = "GET",
                Header = headers
            };
            var result = httpHelper.GetHtml(item);
            return Content(result.Html);
        }

        /// <summary>
        /// Looks up container data for a bill number at a yard. The yard is matched by short name
        /// in infoDB and must have a YARDCODE. Its login and code are posted to the configured
        /// yardQueryUrl, and the reply is turned into container rows for the confirmation form.
        /// </summary>
        public ActionResult GetYardData(string mblno, string yardname)
        {
            var data = new RespCtrnData();
            //网上配置的港口与后台为准
            var dbYard = infoDB.Yards.FirstOrDefault(y => y.SHORTNAME == yardname);
            if (dbYard == null)
            {
                data.Success = false;
                data.Message = Resources.LangConfirm.MsgNotFoundYard;
                return Json(data);
            }
            // A yard found without a code cannot be queried, and is reported apart from a yard
            // that does not exist.
            if (string.IsNullOrEmpty(dbYard.YARDCODE))
            {
                data.Success = false;
                data.Message = Resources.LangConfirm.MsgYardCodeNull;
                return Json(data);
            }
            var http = new HttpHelper();
            var yardQueryUrl = ConfigurationManager.AppSettings["yardQueryUrl"];
            // Uri.Authority keeps any port, so the Host header matches a URL such as one ending in
            // ":8080".
            var item = new HttpItem()
            {
                URL = yardQueryUrl,
                Encoding = null,
                Host = new Uri(yardQueryUrl).Authority,
                UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)",
                Accept = "gzip, deflate",
                ContentType = "application/x-www-form-urlencoded",
                Postdata = "webusername=" + dbYard.LOGINNAME + "&webuserpass=" + dbYard.PASSWORD + "&mblno=" + mblno + "&yardid=" + dbYard.YARDCODE + "&isweb=0&custname=ZENRETIX&psw=YOUR_YARD_PSW",
                Method = "POST"
            };
            var result = http.GetHtml(item);
            var json = result.Html;
            // The reply is read twice: first only its status, which decides whether the message
            // field holds container rows or an error text.
            var status = JsonConvert.DeserializeAnonymousType(json, new { status = "" });
            if (status.status == "1")//成功
            {
                // Each yard row becomes one container row, and XiangLiang becomes CTNNUM. TEU is
                // not set here.
                var nodeData = JsonConvert.DeserializeObject<YardDataJsonModel>(json);
                //箱型：集装箱箱型，如20GP，可用下列代码表示箱族：20（20尺箱）、40（40尺箱）、45（45尺箱）、HQ（超高箱）、OT（开顶超高箱）、TK（罐箱）、RH （冷冻箱）
                data.List = nodeData.message.Select(x => new OpCtnConfirmEditViewModel()
                {
                    CNTRNO = x.CNTRNO,//箱号
                    SEALNO = x.SEALNO,//封号
                    CTNALL = x.CTNALL,//箱型
                    CTNNUM = x.XiangLiang,//箱量
                    TAREWEIGHT = x.TAREWEIGHT,//皮重
                    KINDPKGS = x.KINDPKGS,//包装
                    CBM = x.CBM,//体积尺码
                    PKGS = x.PKGS,//件数
                    KGS = x.KGS//毛重
                }).ToList();
                data.Success = true;
            }
            else
            {
                // On failure the remote message is passed through as the reply message.
                var nodeData = JsonConvert.DeserializeAnonymousType(json, new { status = "", message = "" });
                data.Success = false;
                data.Message = nodeData.message;
            }
            return Json(data);
        }

        /// <summary>
        /// Reads container rows from the first uploaded .xls or .xlsx file and returns them as JSON
        /// without saving anything. Columns are found by their header text, and any exception,
        /// including a missing column or an unparseable number, becomes a failed reply carrying the
        /// exception message.
        /// </summary>
        public ActionResult CtrnFromExcel()
        {
            var result = new RespCtrnData();
            if (Request.Files.Count == 0)
            {
                result.Success = false;
                result.Message = Resources.LangAll.MsgInvalidParam;
                return Json(result);
            }
            try
            {
                var file = Request.Files[0];
                // Lowering the extension lets ".XLSX" pass. The same value tells ExcelHelper which
                // format to read.
                var extension = Path.GetExtension(file.FileName).ToLower();
                if (extension != ".xls" && extension != ".xlsx")
                {
                    result.Success = false;
                    result.Message = Resources.LangAll.MsgInvalidParam;
                    return Json(result);
                }
                string errorMsg;

                var table = ExcelHelper.ExcelToDatatable(file.InputStream, extension, out errorMsg);
                // A non-empty errorMsg from ExcelHelper ends the import with that message even if
                // a table came back.
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    result.Success = false;
                    result.Message = errorMsg;
                    return Json(result);
                }
                if (table.Rows.Count > 0)
                {
                    result.List = new List<OpCtnConfirmEditViewModel>();
                    foreach (DataRow row in table.Rows)
                    {
                        var item = new OpCtnConfirmEditViewModel();
                        item.CTNALL = row["箱型"].ToString();
                        item.CNTRNO = row["箱号"].ToString();
                        item.SEALNO = row["封号"].ToString();
                        // An empty cell gives "" here, which Convert.ToInt32 and Convert.ToDecimal
                        // reject. One such cell fails the whole import through the catch below.
                        item.PKGS = Convert.ToInt32(row["件数"].ToString());
                        item.KINDPKGS = row["包装"].ToString();
                        item.KGS = Convert.ToDecimal(row["毛重"].ToString());
                        item.CBM = Convert.ToDecimal(row["尺码"].ToString());
                        item.TAREWEIGHT = Convert.ToDecimal(row["皮重"].ToString());
                        result.List.Add(item);
                    }
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    // A sheet with headers but no rows is reported as a failure, not as an empty
                    // list.
                    result.Message = "excel无数据！";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }
            return Json(result);
        }

        /// <summary>
        /// Builds the next order code for today: the client CODE plus the date as yyyyMMdd,
        /// followed by a four-digit serial. The serial is taken from the highest matching code of
        /// this company.
        /// </summary>
        private string GenOrderCode()
        {
            var dbClient = bookingDB.Clients.First(c => c.GID == CurrentCompany.CLIENT_ID);
            var prefix = dbClient.CODE + DateTime.Today.ToString("yyyyMMdd");
            // IndexOf(prefix) == 0 keeps codes that start with today's prefix. Max on strings
            // picks the highest serial because the serials are zero-padded to the same width.
            var maxCode = bookingDB.Orders
                .Where(o => o.CORPID == CurrentCompany.GID && o.ORDERNO.IndexOf(prefix) == 0)
                .Max(o => o.ORDERNO);
            var serial = 0;
            if (maxCode != null)
            {
                // Only the last four characters are parsed. For example, if the highest code ends
                // in 0007 the next ends in 0008, and with no code today the serial starts at 0001.
                serial = int.Parse(maxCode.Substring(maxCode.Length - 4));
            }
            // "0000" pads but does not cut, so serial 9999 + 1 formats as 10000, five digits long.
            var result = prefix + (serial + 1).ToString("0000");
            return result;
        }
    }
}
