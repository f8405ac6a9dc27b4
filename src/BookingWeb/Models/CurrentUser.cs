/*
 * The signed-in user and the company (its admin account) kept in the session, built from a
 * SysUser through the maps that AutoMapperConfig registers.
 */
using AutoMapper;
using BookingWeb.DB.Model;

namespace BookingWeb.Models
{
    public class CurrentUser
    {
        public string GID { get; set; }
        public string NAME { get; set; }
        public string MOBILE { get; set; }
    }

    public class CurrentCompany
    {
        public string GID { get; set; }
        public string COMPANY_NAME { get; set; }
        public string CLIENT_ID { get; set; }
        public string INFO_CLIENT { get; set; }
        public string IDENTIFICATION_STATE { get; set; }
    }

    public static class CurrentUserExt
    {
        public static CurrentUser AsCurrentUser(this SysUser user)
        {
            return Mapper.Map<CurrentUser>(user);
        }

        public static CurrentCompany AsCurrentCompany(this SysUser user)
        {
            return Mapper.Map<CurrentCompany>(user);
        }
    }
}
