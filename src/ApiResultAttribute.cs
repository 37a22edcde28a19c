/*
 * Wraps each successful action's reply in an ApiResultModel envelope. The envelope keeps the
 * original status code and holds the original body, read back as an object, in HttpData.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http.Filters;

namespace NorreLia.Net
{
    public class ApiResultAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // Actions that threw are left untouched here, so their reply comes only from
            // ApiErrorHandleAttribute.
            if (actionExecutedContext.Exception!=null) return;
            base.OnActionExecuted(actionExecutedContext);

            var RootResultModel = new Models.ApiResultModel()
                {
                    HttpStatus = actionExecutedContext.ActionContext.Response.StatusCode,
                    HttpData = actionExecutedContext.ActionContext.Response.Content.ReadAsAsync<object>().Result
                }; 
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(RootResultModel.HttpStatus,RootResultModel);
        }
    }
}
