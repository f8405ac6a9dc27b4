/*
 * The containers of a shipping instruction with the cargo detail rows of each.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Collections.Generic;

namespace BookingWeb.Models
{
    public class OpCtnListDetailViewModel
    {
        public string CTN_ID { get; set; }
        public string CTNALL { get; set; }
        public string CNTRNO { get; set; }
        public string SEALNO { get; set; }
        public List<OpCtnDetailEditViewModel> DetailList { get; set; } = new List<OpCtnDetailEditViewModel>();
    }

    public class OpCtnDetailEditViewModel
    {
        public int? PKGS { get; set; }
        public string KINDPKGS { get; set; }
        public decimal? KGS { get; set; }
        public decimal? CBM { get; set; }
        public string HSCODE { get; set; }
        public string MARKS { get; set; }
        public string DESCRIPTION { get; set; }
        public string REMARK { get; set; }
    }

    public static class CtnDetailViewModelExt
    {
        public static List<OpCtnListDetailViewModel> AsCtnListDetailViewModelList(this IEnumerable<OP_CTN> list)
        {
            return Mapper.Map<List<OpCtnListDetailViewModel>>(list);
        }

        public static List<OpCtnDetailEditViewModel> AsEditViewModelList(this IEnumerable<OP_CTN_DETAIL> list)
        {
            return Mapper.Map<List<OpCtnDetailEditViewModel>>(list);
        }

        public static OP_CTN_DETAIL AsModel(this OpCtnDetailEditViewModel viewModel)
        {
            return Mapper.Map<OP_CTN_DETAIL>(viewModel);
        }
    }
}
