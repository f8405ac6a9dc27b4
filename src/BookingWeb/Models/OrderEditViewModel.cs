/*
 * The booking order form and the shipping-instruction form: the fields both share, the container
 * rows of each, and their conversions through the maps of AutoMapperConfig.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Collections.Generic;

namespace BookingWeb.Models
{
    public class SeaeBillEditViewModel
    {
        public string ORDNO { get; set; }
        public string ORDERNO { get; set; }
        public string BSSTATUS { get; set; }
        public string MBLNO { get; set; }
        public string CONTRACTNO { get; set; }
        public string SHIPPER { get; set; }
        public string CONSIGNEE { get; set; }
        public string NOTIFYPARTY { get; set; }
        public string YARD { get; set; }
        public string VESSELID { get; set; }
        public string VESSEL { get; set; }
        public string VOYNO { get; set; }
        public string ETD { get; set; }
        public string PLACERECEIPTID { get; set; }
        public string PLACERECEIPT { get; set; }
        public string PORTLOADID { get; set; }
        public string PORTLOAD { get; set; }
        public string PORTDISCHARGEID { get; set; }
        public string PORTDISCHARGE { get; set; }
        public string PLACEDELIVERYID { get; set; }
        public string PLACEDELIVERY { get; set; }
        public string DESTINATIONID { get; set; }
        public string DESTINATION { get; set; }
        public string NOBILL { get; set; }
        public string COPYNOBILLL { get; set; }
        public string ISSUETYPE { get; set; }
        public string ISSUEPLACEID { get; set; }
        public string ISSUEPLACE { get; set; }
        public string BLFRT { get; set; }
        public string PREPARDAT { get; set; }
        public string PAYABLEAT { get; set; }
        public string SERVICE { get; set; }
        public string MARKS { get; set; }
        public string HSCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public int? PKGS { get; set; }
        public string KINDPKGS { get; set; }
        public decimal? KGS { get; set; }
        public decimal? CBM { get; set; }
        public string CNTRTOTAL { get; set; }
        public string CARRIER { get; set; }
        public string CARGOID { get; set; }
        public string DCLASS { get; set; }
        public string DUNNO { get; set; }
        public string DPAGE { get; set; }
        public string DLABEL { get; set; }
        public string LINKMAN { get; set; }
        public string TEMPID { get; set; }
        public string TEMPSET { get; set; }
        public string REEFERF { get; set; }
        public string HUMIDITY { get; set; }
        public bool ISCONTAINERSOC { get; set; }
        public string REMARK { get; set; }
        /// <summary>
        /// 上次保存时间的Ticks，用于判断是否已被他人保存
        /// </summary>
        public long MODIFYTIME { get; set; }
    }

    public class OrderEditViewModel : SeaeBillEditViewModel
    {
        public string EMAIL { get; set; }
        public List<OpCtnOrderEditViewModel> CtrnList { get; set; } = new List<OpCtnOrderEditViewModel>();
    }

    public class ConfirmEditViewModel : SeaeBillEditViewModel
    {
        public string SINO { get; set; }
        public List<OpCtnConfirmEditViewModel> CtrnList { get; set; } = new List<OpCtnConfirmEditViewModel>();
    }

    public class OpCtnOrderEditViewModel
    {
        public string CTNALL { get; set; }
        public int? CTNNUM { get; set; }
    }

    public class OpCtnConfirmEditViewModel
    {
        public string CTN_ID { get; set; }
        public string CTNALL { get; set; }
        public int? CTNNUM { get; set; }
        public int? TEU { get; set; }
        public string CNTRNO { get; set; }
        public string SEALNO { get; set; }
        public int? PKGS { get; set; }
        public string KINDPKGS { get; set; }
        public decimal? KGS { get; set; }
        public decimal? CBM { get; set; }
        public decimal? TAREWEIGHT { get; set; }
    }

    public static class SeaeBillEditViewModelExt
    {
        public static OrderEditViewModel AsEditViewModel(this OP_SEAE_ORDER model)
        {
            return Mapper.Map<OrderEditViewModel>(model);
        }

        public static ConfirmEditViewModel AsConfirmEditViewModel(this OP_SEAE_ORDER model)
        {
            return Mapper.Map<ConfirmEditViewModel>(model);
        }

        public static ConfirmEditViewModel AsEditViewModel(this OP_SEAE_SI model)
        {
            return Mapper.Map<ConfirmEditViewModel>(model);
        }

        public static OP_SEAE_ORDER AsModel(this OrderEditViewModel viewModel)
        {
            return Mapper.Map<OP_SEAE_ORDER>(viewModel);
        }

        public static OP_SEAE_ORDER AsModel(this OrderEditViewModel viewModel, OP_SEAE_ORDER model)
        {
            return Mapper.Map(viewModel, model);
        }

        public static OP_SEAE_SI AsModel(this ConfirmEditViewModel viewModel)
        {
            return Mapper.Map<OP_SEAE_SI>(viewModel);
        }

        public static OP_SEAE_SI AsModel(this ConfirmEditViewModel viewModel, OP_SEAE_SI model)
        {
            return Mapper.Map(viewModel, model);
        }

        public static List<OpCtnOrderEditViewModel> AsOrderEditViewModelList(this IEnumerable<OP_CTN> list)
        {
            return Mapper.Map<List<OpCtnOrderEditViewModel>>(list);
        }

        public static List<OpCtnConfirmEditViewModel> AsConfirmEditViewModelList(this IEnumerable<OP_CTN> list)
        {
            return Mapper.Map<List<OpCtnConfirmEditViewModel>>(list);
        }

        public static List<OP_CTN> AsModelList(this IEnumerable<OpCtnOrderEditViewModel> list)
        {
            return Mapper.Map<List<OP_CTN>>(list);
        }

        public static OP_CTN AsModel(this OpCtnConfirmEditViewModel viewModel)
        {
            return Mapper.Map<OP_CTN>(viewModel);
        }

        public static OP_CTN AsModel(this OpCtnConfirmEditViewModel viewModel, OP_CTN model)
        {
            return Mapper.Map(viewModel, model);
        }
    }
}
