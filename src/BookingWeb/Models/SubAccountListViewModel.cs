/*
 * Turns SysUser rows into sub-account list rows through AutoMapper, either one entity at a time or
 * a whole sequence at once.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Collections.Generic;
using System.Web;

namespace BookingWeb.Models
{
    public class SubAccountListViewModel
    {
        public string GID { get; set; }
        public string NAME { get; set; }
        public string TEL { get; set; }
        public string MOBILE { get; set; }
        public string PASSWORD { get; set; }
        public string EMAIL { get; set; }
        public string STATUS { get; set; }
        public string REMARK { get; set; }
    }


    public static class SubAccountListViewModelExt
    {

        public static SubAccountListViewModel AsListViewModel(this SysUser model)
        {
            return Mapper.Map<SubAccountListViewModel>(model);
        }


        public static List<SubAccountListViewModel> AsListViewModelList(this IEnumerable<SysUser> model)
        {
            // Maps the sequence straight into a new list, so an empty input gives an empty list,
            // and each element uses the same map as AsListViewModel.
            return Mapper.Map<List<SubAccountListViewModel>>(model);
        }
    }

}
