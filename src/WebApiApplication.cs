/*
 * ASP.NET application entry point. Application_Start runs WebApiConfig.Register, then gives the
 * DefaultApi route a SessionRouteHandler. That handler's SessionControllerHandler implements
 * IRequiresSessionState, so Web API controllers get Session. Init also requires session state on
 * each request after authentication.
 */
using System.Web;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

namespace NorreLia.Net
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // This must run first: DefaultApi is looked up on the next line, and if it had not
            // been mapped the lookup would return null and setting RouteHandler would throw.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            ((Route)RouteTable.Routes["DefaultApi"]).RouteHandler = new SessionRouteHandler();
        }

        public override void Init()
        {
            this.PostAuthenticateRequest += (sender, e) => HttpContext.Current.SetSessionStateBehavior(SessionStateBehavior.Required);
            base.Init();
        }
    }

    /// <summary>
    /// Web API 路由处理程序，带 Session
    /// </summary>
    public class SessionRouteHandler : HttpControllerRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new SessionControllerHandler(requestContext.RouteData);
        }
    }

    public class SessionControllerHandler : HttpControllerHandler, IRequiresSessionState
    {
        public SessionControllerHandler(RouteData routeData) : base(routeData)
        {
        }
    }
}
