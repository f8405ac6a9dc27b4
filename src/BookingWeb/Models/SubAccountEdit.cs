/*
 * Holds the sub-account edit form and converts it to and from the SysUser entity through
 * AutoMapper's static Mapper. Name, mobile, password and e-mail are required, and their error
 * messages come from a localized resource. The matching maps must be registered with Mapper before
 * any of these extensions run.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace BookingWeb.Models
{
    public class SubAccountEditViewModel
    {
        /// <summary>
        /// GID has no Required attribute, so the form still validates when it is empty.
        /// </summary>
        public string GID { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources.LangSubAccount), ErrorMessageResourceName = "ValidInputName")]
        public string NAME { get; set; }
        public string TEL { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources.LangSubAccount), ErrorMessageResourceName = "ValidInputMobile")]
        public string MOBILE { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources.LangSubAccount), ErrorMessageResourceName = "ValidInputPassword")]
        public string PASSWORD { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources.LangSubAccount), ErrorMessageResourceName = "ValidInputEmail")]
        public string EMAIL { get; set; }
        public string REMARK { get; set; }
    }

    public static class SubAccountEditViewModelExt
    {

        public static SubAccountEditViewModel AsEditViewModel(this SysUser model)
        {
            return Mapper.Map<SubAccountEditViewModel>(model);
        }

        /// <summary>
        /// Builds a fresh SysUser, so every column the view model lacks is left at its default
        /// value.
        /// </summary>
        public static SysUser AsModel(this SubAccountEditViewModel model)
        {
            return Mapper.Map<SysUser>(model);
        }
        /// <summary>
        /// Copies the form onto the given user in place and returns that same object, so columns
        /// the view model lacks keep their stored values.
        /// </summary>
        public static SysUser AsModel(this SubAccountEditViewModel model,SysUser user)
        {
            return Mapper.Map<SubAccountEditViewModel, SysUser>(model,user);
        }

    }

}
