/*
 * Turns any exception thrown during an action into a 400 Bad Request reply. The reply replaces
 * whatever response existed, and its body is an ApiResultModel that carries only the exception
 * message.
 */
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http.Filters;

namespace NorreLia.Net
{
    public class ApiErrorHandleAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            base.OnException(actionExecutedContext);
            string str = actionExecutedContext.Exception.Message;
            Models.ApiResultModel RootResultModel = new Models.ApiResultModel()
                {
                    HttpStatus = System.Net.HttpStatusCode.BadRequest,
                    HttpMessage = str
                };
            // The error body uses the same ApiResultModel envelope that ApiResultAttribute builds
            // for successful replies.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(RootResultModel.HttpStatus,RootResultModel);
        }
    }
}
