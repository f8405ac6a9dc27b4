/*
 * Registers AutoMapper's static configuration, pairing database entities with the web view models
 * that display or edit them. Most pairs go both ways and copy same-named members. Custom members
 * turn entity codes into display text or editor values: flag strings become bools, nullable dates
 * become "yyyy-MM-dd" text or tick counts, and status names become descriptions. Init must run
 * before any Mapper.Map call that uses these maps.
 */
using System;
using System.Web;
using BookingWeb.DB.Model;
using BookingWeb.Models;

namespace BookingWeb
{
    /// <summary>
    /// Auto Mapper configuration
    /// </summary>
    public static class AutoMapperConfig
    {
        /// <summary>
        /// Initialize config
        /// </summary>
        public static void Init()
        {
            // Builds one global configuration from this lambda, so every map the program uses with
            // the static Mapper has to be declared inside it.
            AutoMapper.Mapper.Initialize(
                cfg =>
                {
                    // Registration form data is copied onto a new user entity by matching member
                    // names.
                    cfg.CreateMap<UserRegistViewModel, SysUser>();
                    cfg.CreateMap<SysUser, CurrentUser>();
                    cfg.CreateMap<SysUser, CurrentCompany>();
                    cfg.CreateMap<SysUser, SubAccountEditViewModel>();
                    cfg.CreateMap<SysUser, UserEditInfoViewModel>();
                    cfg.CreateMap<SubAccountEditViewModel, SysUser>();
                    // Shows the localized "active" text only when STATUS equals the enum member
                    // name of UserStatus.Active; any other value, null included, shows the
                    // "disabled" text.
                    cfg.CreateMap<SysUser, SubAccountListViewModel>()
                        .ForMember(x => x.STATUS,
                            map =>
                                map.MapFrom(t => t.STATUS == UserStatus.Active.ToString() ? Resources.LangSubAccount.EnumStatusActive : Resources.LangSubAccount.EnumStatusDisable));
                    // The form's bool becomes the entity flag "1" or "0", and the tick count it
                    // carries is turned back into a DateTime. For example, 0 ticks gives
                    // DateTime.MinValue.
                    cfg.CreateMap<OrderEditViewModel, OP_SEAE_ORDER>()
                        .ForMember(x => x.ISCONTAINERSOC,
                            map => map.MapFrom(t => t.ISCONTAINERSOC ? "1" : "0"))
                        .ForMember(x => x.MODIFYTIME,
                            map => map.MapFrom(t => new DateTime(t.MODIFYTIME)));
                    // Uses the same flag and tick conversions as the order map above.
                    cfg.CreateMap<ConfirmEditViewModel, OP_SEAE_SI>()
                        .ForMember(x => x.ISCONTAINERSOC,
                            map => map.MapFrom(t => t.ISCONTAINERSOC ? "1" : "0"))
                        .ForMember(x => x.MODIFYTIME,
                            map => map.MapFrom(t => new DateTime(t.MODIFYTIME)));

                    // Only the flag "1" maps to true; "0", null or any other text maps to false. A
                    // null ETD becomes an empty string. MODIFYTIME is sent to the form as ticks,
                    // with 0 for null, so the reverse map can rebuild the exact value.
                    cfg.CreateMap<OP_SEAE_ORDER, OrderEditViewModel>()
                        .ForMember(x => x.ISCONTAINERSOC,
                            map => map.MapFrom(t => t.ISCONTAINERSOC == "1"))
                        .ForMember(x => x.ETD,
                            map => map.MapFrom(t => t.ETD.HasValue ? t.ETD.Value.ToString("yyyy-MM-dd") : ""))
                        .ForMember(x => x.MODIFYTIME,
                            map => map.MapFrom(t => t.MODIFYTIME.HasValue ? t.MODIFYTIME.Value.Ticks : 0));
                    // Loads a confirmation form from an order, using the same flag and ETD rules,
                    // with no custom rule for MODIFYTIME.
                    cfg.CreateMap<OP_SEAE_ORDER, ConfirmEditViewModel>()
                        .ForMember(x => x.ISCONTAINERSOC,
                            map => map.MapFrom(t => t.ISCONTAINERSOC == "1"))
                        .ForMember(x => x.ETD,
                            map => map.MapFrom(t => t.ETD.HasValue ? t.ETD.Value.ToString("yyyy-MM-dd") : ""));
                    // Round-trips MODIFYTIME as ticks, matching the ConfirmEditViewModel to
                    // OP_SEAE_SI map.
                    cfg.CreateMap<OP_SEAE_SI, ConfirmEditViewModel>()
                        .ForMember(x => x.ISCONTAINERSOC,
                            map => map.MapFrom(t => t.ISCONTAINERSOC == "1"))
                        .ForMember(x => x.ETD,
                            map => map.MapFrom(t => t.ETD.HasValue ? t.ETD.Value.ToString("yyyy-MM-dd") : ""))
                        .ForMember(x => x.MODIFYTIME,
                            map => map.MapFrom(t => t.MODIFYTIME.HasValue ? t.MODIFYTIME.Value.Ticks : 0));

                    //订舱订单
                    cfg.CreateMap<OP_CTN, OpCtnOrderEditViewModel>();
                    // Container records map by member name in both directions.
                    cfg.CreateMap<OP_CTN, OpCtnListDetailViewModel>();
                    cfg.CreateMap<OpCtnOrderEditViewModel, OP_CTN>();

                    //订舱确认
                    cfg.CreateMap<OP_CTN, OpCtnConfirmEditViewModel>();
                    // Confirmation, container detail and template maps also copy by member name
                    // only.
                    cfg.CreateMap<OpCtnConfirmEditViewModel, OP_CTN>();
                    cfg.CreateMap<OP_CTN_DETAIL, OpCtnDetailEditViewModel>();
                    cfg.CreateMap<OpCtnDetailEditViewModel, OP_CTN_DETAIL>();
                    cfg.CreateMap<OP_TEMPLATE, TemplateListViewModel>();
                    cfg.CreateMap<OP_TEMPLATE, TemplateSaveViewModel>();
                    cfg.CreateMap<TemplateSaveViewModel, OP_TEMPLATE>();

                    // Parses the stored status names into enums and turns them into descriptions.
                    // Enum.Parse throws when the text is null or is neither a member name nor a
                    // numeric value, so that row fails to map.
                    cfg.CreateMap<OP_SEAE_ORDER, OrderListViewModel>()
                        .ForMember(x => x.BSSTATUS_NAME,
                            map =>
                                map.MapFrom(
                                    t => OrderStatusExt.GetDesp((OrderStatus)(Enum.Parse(typeof(OrderStatus), t.BSSTATUS)))))
                        .ForMember(x => x.SISTATUS_NAME,
                            map =>
                                map.MapFrom(
                                    t => SIStatusExt.GetDesp((OrderConfirmStatus)(Enum.Parse(typeof(OrderConfirmStatus), t.SISTATUS)))))
                        .ForMember(x => x.ETD,
                            map => map.MapFrom(t => t.ETD.HasValue ? t.ETD.Value.ToString("yyyy-MM-dd") : ""));

                    // Here BSSTATUS holds an OrderConfirmStatus name, not an OrderStatus name.
                    cfg.CreateMap<OP_SEAE_SI, ConfirmListViewModel>()
                        .ForMember(x => x.BSSTATUS_NAME,
                            map =>
                                map.MapFrom(
                                    t => SIStatusExt.GetDesp((OrderConfirmStatus)(Enum.Parse(typeof(OrderConfirmStatus), t.BSSTATUS)))))
                        .ForMember(x => x.ETD,
                            map => map.MapFrom(t => t.ETD.HasValue ? t.ETD.Value.ToString("yyyy-MM-dd") : ""));

                    // Log time is shown with a 24-hour clock, and module and type names are parsed
                    // to enums and shown as their descriptions, with the same parse rule as above.
                    cfg.CreateMap<OP_LOG, OpLogListViewModel>()
                    .ForMember(x => x.OpTime,
                            map => map.MapFrom(t => t.OpTime.ToString("yyyy-MM-dd HH:mm:ss")))//格式化操作时间
                    .ForMember<string>(x => x.Module, map => map.MapFrom(t => OpLogModuleExt.GetDesp((OpLogModule)Enum.Parse(typeof(OpLogModule), t.Module))))//格式化日志模块
                    .ForMember<string>(x => x.Type, map => map.MapFrom(t => OpLogTypeExt.GetDesp((OpLogType)Enum.Parse(typeof(OpLogType), t.Type))));//格式化日志类别
                });
        }
    }
}
