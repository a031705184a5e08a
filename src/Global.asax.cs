/*
 * Routes every URL as controller/action/id, defaulting to Admin/Index, and makes CreateController
 * MVC's resolver; the lambda answers every request for several services with an empty list. The
 * tests build their controllers through the same method.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Practice1_Web.Models;

namespace Practice1_Web
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Admin", action = "Index", id = UrlParameter.Optional });
            DependencyResolver.SetResolver(CreateController, type => Enumerable.Empty<object>());
        }

        /// <summary>
        /// Builds each controller that takes an IDbHandler on a new DbHandler; MVC builds the rest.
        /// </summary>
        public static object CreateController(Type type)
        {
            var constructor = type.GetConstructor(new[] { typeof(IDbHandler) });
            // Each call makes a new DbHandler, so no two controllers share one.
            return constructor == null ? null : constructor.Invoke(new object[] { new DbHandler() });
        }
    }
}
