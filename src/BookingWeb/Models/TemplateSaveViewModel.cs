/*
 * Holds the name, category and content posted when a customer template is saved, and maps it to
 * and from OP_TEMPLATE.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.Web;

namespace BookingWeb.Models
{
    public class TemplateSaveViewModel
    {
        public string NAME { get; set; }
        public string CATE { get; set; }
        public string CONTENT { get; set; }
    }

    public static class TemplateSaveViewModelExt
    {

        public static TemplateSaveViewModel AsEditViewModel(this OP_TEMPLATE model)
        {
            return Mapper.Map<TemplateSaveViewModel>(model);
        }
        
        /// <summary>
        /// Creates a new entity with only these three fields filled, so its key and every other
        /// column stay at their defaults.
        /// </summary>
        public static OP_TEMPLATE AsModel(this TemplateSaveViewModel model)
        {
            return Mapper.Map<OP_TEMPLATE>(model);
        }
    }

}
