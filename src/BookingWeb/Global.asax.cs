using BookingWeb.Job;
using Quartz;
using Quartz.Impl;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace BookingWeb
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// 待发邮件的检查间隔（秒）
        /// </summary>
        private const int SendMailIntervalSeconds = 5;

        private static IScheduler scheduler;

        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            MySqlCharsetAlias.Register();
            AutoMapperConfig.Init();
            RegisterRoutes(RouteTable.Routes);

            scheduler = new StdSchedulerFactory().GetScheduler();
            scheduler.ScheduleJob(JobBuilder.Create<SendMailJob>().Build(),
                TriggerBuilder.Create().StartNow()
                    .WithSimpleSchedule(s => s.WithIntervalInSeconds(SendMailIntervalSeconds).RepeatForever())
                    .Build());
            scheduler.Start();
        }

        protected void Application_End()
        {
            scheduler.Shutdown();
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // BaseController reads client and lang from the route
            routes.MapRoute("Lang", "{client}/{lang}/{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                new { lang = "cn|en" });
            routes.MapRoute("Default", "{client}/{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
