/*
 * Decides whether a Web API request may proceed by reading a ticket from the Authorization
 * header's scheme part, splitting it on '-' and sending the first two pieces to
 * ServerLib.VerifyService. A result code of 200 sets no response, so the action runs. Any other
 * code is sent back as an HTTP 200 response that wraps the DataResult. A request with no header
 * goes through only if the action carries AllowAnonymous. Otherwise it gets a 403 ApiResultModel.
 */
using NorreLia.Net.Models;
using NorreLia.Net.LibClass;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;


namespace NorreLia.Net.App_Start
{
    /// <summary>
    /// 请求终结点安全授权
    /// </summary>
    public class RequestAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var authorization = actionContext.Request.Headers.Authorization;
            if (authorization != null && authorization.Scheme != null)
            {
                // The scheme itself is the ticket, so a header reading "Authorization: abc-def"
                // yields "abc-def" here.
                var encryptTicket = authorization.Scheme;
                var tokenResult = ValidateTicket(encryptTicket);
                if (tokenResult.code == 200)
                {
                    base.IsAuthorized(actionContext);
                }
                else
                {
                    HandleUnauthorizedRequestValidate(actionContext, tokenResult);
                }
            }
            else
            {
                // Only attributes declared on the action are read here.
                var attr = actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().OfType<AllowAnonymousAttribute>();
                bool isAnonymous = attr.Any(a => a != null);
                if (isAnonymous) base.OnAuthorization(actionContext);
                else HandleUnauthorizedRequest(actionContext);
            }
        }
        protected override void HandleUnauthorizedRequest(HttpActionContext filterContext)
        {
            base.HandleUnauthorizedRequest(filterContext);

            var result = new ApiResultModel
            {
                HttpStatus = HttpStatusCode.Forbidden,
                HttpMessage = "身份验证失败，拒绝访问"
            };
            // Replaces whatever response the base class set with a 403 whose body holds the
            // message.
            filterContext.Response = filterContext.Request.CreateResponse(result.HttpStatus, result);
        }

        private void HandleUnauthorizedRequestValidate(HttpActionContext filterContext, DataResult dr)
        {
            // The HTTP status stays 200, so the client must read the verification failure from the
            // DataResult inside HttpData.
            base.HandleUnauthorizedRequest(filterContext);
            var result = new ApiResultModel
            {
                HttpStatus = HttpStatusCode.OK,
                HttpData = dr
            };
            filterContext.Response = filterContext.Request.CreateResponse(result.HttpStatus, result);
        }
        
        private DataResult ValidateTicket(string encryptTicket)
        {
            DataResult tokenResult = new DataResult(); 
            // "abc-def-x" splits into three parts and only "abc" and "def" are used. A ticket with
            // no '-' gives one part and falls to Code1007.
            var tickets = encryptTicket.Split('-');
            if (tickets.Length >= 2)
            {
                tokenResult = ServerLib.VerifyService(tickets[0], tickets[1]);
            }
            else {
                tokenResult = ApiCode.Code1007(tokenResult);
            }
           
            return tokenResult;
        }
    }
}
