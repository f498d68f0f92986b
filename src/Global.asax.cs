/*
 * Configures the MVC application once at start. It registers a global filter and maps the default
 * route. It also installs a resolver that builds any controller whose constructor takes
 * Models.Interface with a new StudentRepository; all other types get null, so MVC creates them
 * itself.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Transportation_System.Filters;
using Transportation_System.Models;

namespace Transportation_System
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalFilters.Filters.Add(new InitializeSimpleMembershipAttribute());
            // For example, /Student/Create calls StudentController.Create with no id, and a bare /
            // falls back to HomeController.Index.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            // Controllers that take a Models.Interface get the StudentRepository.
            DependencyResolver.SetResolver(
                type => type.GetConstructor(new[] { typeof(Interface) })?.Invoke(new object[] { new StudentRepository() }),
                type => Enumerable.Empty<object>());
        }
    }
}
