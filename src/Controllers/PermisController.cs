/*
 * Serves permission data and role updates through PermissionLib. The three read actions take no
 * body and pass only the token read from the Authorization header's scheme, so what they return
 * depends on the caller. The two add actions share one shape: each requires a non-empty update
 * string from the JSON body and returns ApiCode.Code1003 otherwise. Both then call AddWebRole with
 * a fixed name that differs between them.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorreLia.Net.Controllers
{
    public class PermisController : ApiAuthController
    {
        /// <summary>
        /// 获取所有权限 扩展模块tabel集合
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object get_addin_module()
        {
            // Scheme is the header's first word; any parameter after it is not used here.
            string token = Request.Headers.Authorization.Scheme;
            DataResult DT = PermissionLib.GetAddinModule(token);
            return DT;
        }

        /// <summary>
        /// 获取所有权限 主页定义集合
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object get_equip_pages()
        {
            string token = Request.Headers.Authorization.Scheme;
            DataResult DT = PermissionLib.GetEquipPages(token);
            return DT;
        }

        /// <summary>
        /// 获取当前权限列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object get_user_item()
        {
            string token = Request.Headers.Authorization.Scheme;
            DataResult DT = PermissionLib.UserItemList(token);
            return DT;
        }

        /// <summary>
        /// 增加Web权限
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object add_role_system(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string update = data.update;
            if (string.IsNullOrEmpty(update))
                return ApiCode.Code1003(DT);

            // "GWAddinModule" tells AddWebRole what this action updates; add_role_custom is the
            // same except that it passes "GWEquipPages".
            DT = PermissionLib.AddWebRole(update, "GWAddinModule");
            return DT;
        }

        /// <summary>
        /// 增加Web权限
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object add_role_custom(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string update = data.update;
            if (string.IsNullOrEmpty(update))
                return ApiCode.Code1003(DT);

            DT = PermissionLib.AddWebRole(update, "GWEquipPages");
            return DT;
        }
    }
}
