/*
 * Holds the sign-up form and maps it onto a SysUser. Name, mobile, password and company name are
 * required, and their messages come from the localized registration resource. E-mail and the two
 * verification codes are optional as far as validation goes.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using System.ComponentModel.DataAnnotations;

namespace BookingWeb.Models
{
    public class UserRegistViewModel
    {
        [Required(ErrorMessageResourceType = typeof(Resources.LangReg), ErrorMessageResourceName = "ValidInputName")]
        public string NAME { get; set; }
        [Required(ErrorMessageResourceType = typeof(Resources.LangReg), ErrorMessageResourceName = "ValidInputMobile")]
        public string MOBILE { get; set; }
        [Required(ErrorMessageResourceType = typeof(Resources.LangReg), ErrorMessageResourceName = "ValidPassword")]
        public string PASSWORD { get; set; }
        public string EMAIL { get; set; }
        [Required(ErrorMessageResourceType = typeof(Resources.LangReg), ErrorMessageResourceName = "ValidCompanyName")]
        public string COMPANY_NAME { get; set; }
        /// <summary>
        /// Captcha and MobileCode have no validation attributes, so ModelState accepts them when
        /// they are empty.
        /// </summary>
        public string Captcha { get; set; }
        public string MobileCode { get; set; }
    }
    public static class UserRegistExt
    {
        public static SysUser AsModel(this UserRegistViewModel viewModel)
        {
            // Creates a new SysUser from the form, and columns the form does not carry stay at
            // their default values.
            return Mapper.Map<SysUser>(viewModel);
        }

        public static SysUser AsModel(this UserRegistViewModel viewModel,SysUser model)
        {
            // Writes the form's fields onto the given user and returns that same instance.
            return Mapper.Map<UserRegistViewModel,SysUser>(viewModel, model);
        }

    }
}
