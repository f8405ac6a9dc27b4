/*
 * Holds the user's editable profile, including contact details, company and address, and builds it
 * from a SysUser through AutoMapper.
 */
using AutoMapper;
using BookingWeb.DB.Model;
using BookingWeb.Helper;

namespace BookingWeb.Models
{
    public class UserEditInfoViewModel
    {
        public string GID { get; set; }
        public string NAME { get; set; }
        public string TEL { get; set; }
        public string MOBILE { get; set; }

        public string EMAIL { get; set; }
        public string COMPANY_NAME { get; set; }
        public string ADDRESS { get; set; }
    }

    public static class UserEditInfoViewModelExt
    {
        //SysUser到UserEditInfoViewModel的convert
        public static UserEditInfoViewModel AsUserEditInfoViewModel(this SysUser user)
        {
            // Needs a SysUser to UserEditInfoViewModel map registered with Mapper beforehand, or
            // this call throws.
            return Mapper.Map<UserEditInfoViewModel>(user);
        }
    }
}
