/*
 * Rows and filters of the order list, the shipping-instruction list and the operation log.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Collections.Generic;

namespace BookingWeb.Models
{
    public class ConfirmListViewModel
    {
        public string SINO { get; set; }
        public string ORDNO { get; set; }
        public string ORDERNO { get; set; }
        public string MBLNO { get; set; }
        public string BSSTATUS { get; set; }
        public string BSSTATUS_NAME { get; set; }
        public string SHIPPER { get; set; }
        public string CARRIER { get; set; }
        public string YARD { get; set; }
        public string VESSEL { get; set; }
        public string VOYNO { get; set; }
        public string ETD { get; set; }
        public string PORTLOAD { get; set; }
        public string PORTDISCHARGE { get; set; }
        public string CONTRACTNO { get; set; }
        public string CNTRTOTAL { get; set; }
    }

    public class OrderListViewModel : ConfirmListViewModel
    {
        public string SISTATUS { get; set; }
        public string SISTATUS_NAME { get; set; }
        public List<ConfirmListViewModel> ConfirmList { get; set; }
    }

    public class OpLogListViewModel
    {
        public int LogId { get; set; }
        public string OpTime { get; set; }
        public string OpUserName { get; set; }
        public string OpCompanyName { get; set; }
        public string Module { get; set; }
        public string Type { get; set; }
        public string BillNO { get; set; }
        public string MBLNO { get; set; }
    }

    public class ReqConfirmList
    {
        public string MBLNO { get; set; }
        public string ETD_START { get; set; }
        public string ETD_END { get; set; }
        public string VESSEL { get; set; }
        public string VOYNO { get; set; }
    }

    public class ReqOrderList : ReqConfirmList
    {
        public string SISTATUS { get; set; }
    }

    public class ReqLogQuery
    {
        public string DATE_START { get; set; }
        public string DATE_END { get; set; }
        public string MBLNO { get; set; }
    }

    public static class ListViewModelExt
    {
        public static List<OrderListViewModel> AsListViewModelList(this IEnumerable<OP_SEAE_ORDER> list)
        {
            return Mapper.Map<List<OrderListViewModel>>(list);
        }

        public static List<ConfirmListViewModel> AsListViewModelList(this IEnumerable<OP_SEAE_SI> list)
        {
            return Mapper.Map<List<ConfirmListViewModel>>(list);
        }

        public static List<OpLogListViewModel> AsListViewModelList(this IEnumerable<OP_LOG> list)
        {
            return Mapper.Map<List<OpLogListViewModel>>(list);
        }
    }
}
