/*
 * Registers attribute routes, the global filters that wrap successes and errors in ApiResultModel,
 * and the conventional DefaultApi route whose name WebApiApplication looks up, where the URL
 * selects controller, action and an optional id.
 */
using NorreLia.Net.LibClass;
using System.Web.Http;

namespace NorreLia.Net
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API 配置和服务
            config.MapHttpAttributeRoutes();
            // Web API 路由
            config.Filters.Add(new ApiResultAttribute());
            config.Filters.Add(new ApiErrorHandleAttribute());
            //默认访问
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
