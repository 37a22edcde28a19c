/*
 * Rejects a request before its action runs if SqlChecker.CheckKeyWord flags the ToString() text of
 * any non-null action argument. It throws ArgumentException with the offending value appended to
 * the message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using System.Net.Http;

namespace NorreLia.Net.LibClass
{
    public class SQLCheckFilterAttribute : System.Web.Http.Filters.ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {

            SqlChecker sq = new SqlChecker();
            // Complex arguments are checked through their ToString(), which for a class without an
            // override is just the type name.
            foreach (KeyValuePair<string, object> v in actionContext.ActionArguments)
            {
                if (v.Value != null)
                {
                    if (sq.CheckKeyWord(v.Value.ToString()))
                    {
                        throw new ArgumentException("参数非法," + v.Value.ToString());
                    }
                }
            }
            base.OnActionExecuting(actionContext);
        }
    }
}
