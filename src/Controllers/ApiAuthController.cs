using NorreLia.Net.App_Start;
using System.Web.Http;

namespace NorreLia.Net.Controllers
{
    /// <summary>
    /// 需要身份验证的控制器基类
    /// </summary>
    [RequestAuthorize]
    public abstract class ApiAuthController : ApiController
    {
    }
}
