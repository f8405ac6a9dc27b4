/*
 * Maps OP_TEMPLATE entities to list rows that hold their key, name and content, either one at a
 * time or as a whole sequence.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Collections.Generic;
using System.Web;

namespace BookingWeb.Models
{
    public class TemplateListViewModel
    {
        public string GID { get; set; }
        public string NAME { get; set; }
        public string CONTENT { get; set; }
    }


    public static class TemplateListViewModelExt
    {

        public static TemplateListViewModel AsListViewModel(this OP_TEMPLATE model)
        {
            return Mapper.Map<TemplateListViewModel>(model);
        }
        public static List<TemplateListViewModel> AsListViewModelList(this IEnumerable<OP_TEMPLATE> model)
        {
            // Relies on the same OP_TEMPLATE to TemplateListViewModel map as the single version,
            // so both methods give identical rows.
            return Mapper.Map<List<TemplateListViewModel>>(model);
        }
    }
}
