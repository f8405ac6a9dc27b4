/*
 * JSON endpoints behind the log page, all limited to the session company's logs. LogData filters
 * by an optional date range and MBLNO, counts the matches and returns one page, newest first.
 * ChangeData finds the chosen log and the prior log for the same bill and module, and diffs the
 * two with ChangeLogHelper.
 */
using BookingWeb.DB;
using BookingWeb.Helper;
using BookingWeb.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    public class LogController : BaseController
    {
        private InfoDB infoDB = new InfoDB();

        /// <summary>
        /// 日志查看页面
        /// </summary>
        /// <returns></returns>
        public ActionResult LogView()
        {
            return View();
        }

        /// <summary>
        /// 日志数据，按操作时间倒序
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult LogData(ReqLogQuery req, int offset = 0, int limit = 10)
        {
            var data = new RespPageData();//分页数据

            // The query is built lazily: each filter below adds to it, and nothing runs until
            // Count.
            var list = infoDB.Logs.Where(l => l.OpCompanyId == this.CurrentCompany.GID);
            if (!string.IsNullOrWhiteSpace(req.DATE_START))
            {
                // Parsed with the thread's CurrentCulture; text that doesn't parse throws
                // FormatException.
                DateTime dtStart = DateTime.Parse(req.DATE_START);
                list = list.Where(o => o.OpTime >= dtStart);
            }
            if (!string.IsNullOrWhiteSpace(req.DATE_END))
            {
                // An end date D becomes midnight of D+1 with a strict <, so entries from all of D
                // are kept.
                DateTime dtEnd = DateTime.Parse(req.DATE_END).AddDays(1);
                list = list.Where(o => o.OpTime < dtEnd);
            }
            if (!string.IsNullOrWhiteSpace(req.MBLNO))
            {
                list = list.Where(o => o.MBLNO == req.MBLNO);
            }

            // Total counts all matches before paging; with offset 20 and limit 10, the list holds
            // the 21st to 30th newest.
            data.Total = list.Count();
            var dataList = list.OrderByDescending(o => o.OpTime).Skip(offset).Take(limit).ToList();
            data.DataList = dataList.AsListViewModelList();
            return Json(data);
        }

        /// <summary>
        /// 查看与上一次修改记录的差异
        /// </summary>
        /// <param name="logId"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ChangeData(int logId)
        {
            var result = new RespChangeLog();

            // First throws when no log has this id within the current company.
            var currentLog = this.infoDB.Logs.First(l => l.LogId == logId && l.OpCompanyId == this.CurrentCompany.GID);//当前选中的日志
            // The previous log is the one with the highest smaller LogId for the same BillNO and
            // Module, not the latest OpTime; with logs 5, 9 and 12, choosing 12 compares against
            // 9.
            var previousLog = this.infoDB.Logs.OrderByDescending(l => l.LogId).FirstOrDefault(l => l.BillNO == currentLog.BillNO && l.Module == currentLog.Module && l.LogId < currentLog.LogId);//选中日志的前一条日志
            if (previousLog != null)
            {
                result.Success = true;
                // The older log goes first and the selected one second.
                result.ChangeList = ChangeLogHelper.Compare(previousLog, currentLog);
            }
            else
            {
                result.Success = false;
                result.Message = Resources.LangLog.MsgNoPreviousLog;
            }
            return Json(result);
        }
    }
}
