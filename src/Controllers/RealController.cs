/*
 * Exposes POST endpoints for several tasks: reading live device state, evaluating expressions,
 * sending setting commands, reading and changing Equip, ycp, yxp and SetParm configuration, and
 * querying ycp history. Most actions read named fields from the JSON body through a dynamic view.
 * If a required field is null or empty, they return ApiCode.Code1003 with a fresh DataResult.
 * Otherwise they pass the fields, plus the scheme part of the Authorization header, to a static
 * RealTimeLib method and return its result unchanged. The controller holds no state between calls,
 * so the actions can be called in any order.
 */
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace NorreLia.Net.Controllers
{
    /// <summary>
    /// Inherits from ApiAuthController and declares no fields. Every action below is marked both
    /// HttpPost and SQLCheckFilter, so both attributes apply to each endpoint.
    /// </summary>
    public class RealController : ApiAuthController
    {
        /// <summary>
        /// 获取设备树
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object equip_tree()
        {
            // Only the scheme token of the Authorization header is forwarded, not its parameter.
            // The header must be present: Request.Headers.Authorization is null when the header is
            // absent, and reading Scheme from null would throw.
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            return RealTimeLib.GWEquipTreeList(AuthorizationScheme);
        }

        /// <summary>
        /// 获取所有的设备的当前状态，带有控制逻辑
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object equip_state()
        {
            // No request body is read. The Authorization scheme is the only input handed to
            // GetEquipAllState.
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            return RealTimeLib.GetEquipAllState(AuthorizationScheme);
        }

        /// <summary>
        /// 获取单个设备的当前状态
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object equip_item_state(JObject obj)
        {
            // A blank DataResult is created first so there is an object to hand to Code1003 if
            // validation fails. On success it is replaced by the object RealTimeLib returns.
            DataResult dataResult = new DataResult();
            // Viewing the JObject as dynamic lets fields be read by name. A field absent from the
            // body reads as null, so the IsNullOrEmpty test rejects both a missing equip_no and an
            // empty string.
            dynamic json = obj;
            String equip_no = json.equip_no;
            if (String.IsNullOrEmpty(equip_no))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // The device number is passed as the raw string from the body. No numeric parsing
            // happens in this controller.
            dataResult = RealTimeLib.GetEquipItemState(equip_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取单体设备的遥测遥信量结果
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object equip_ycp_state(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String ycp_no = json.ycp_no;
            // Both the device number and the point number must be non-empty. Either missing, for
            // example a body of {"equip_no":"5"}, returns Code1003.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(ycp_no))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // equip_ycp_state and equip_yxp_state share GetEquipItemYCYXState. The third argument,
            // "ycp" or "yxp", tells the library which kind of point the second argument numbers,
            // so the literal must match the field the number was read from.
            dataResult = RealTimeLib.GetEquipItemYCYXState(equip_no, ycp_no, "ycp", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取单体设备的遥测遥信量结果（遥信量）
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object equip_yxp_state(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String yxp_no = json.yxp_no;
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(yxp_no))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Same call as equip_ycp_state, but with the selector "yxp" and a point number taken
            // from yxp_no instead of ycp_no.
            dataResult = RealTimeLib.GetEquipItemYCYXState(equip_no, yxp_no, "yxp", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 表达式评估
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object expre_eval(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String expression = json.expression;
            // Only emptiness is checked here. The expression text reaches ExpressionEval exactly
            // as sent.
            if (String.IsNullOrEmpty(expression))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.ExpressionEval(expression, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 设置命令
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            // Unlike setup_c and setup_d, the instruction fields and value are optional here. Each
            // one becomes an empty string when missing or empty, so SetupsCommand never receives
            // null for them. The (String) cast makes the emptiness test run on the field's text
            // rather than on a dynamic value.
            String main_instr = !String.IsNullOrEmpty((String)json.main_instr) ? json.main_instr : "";
            String mino_instr = !String.IsNullOrEmpty((String)json.mino_instr) ? json.mino_instr : "";
            String value = !String.IsNullOrEmpty((String)json.value) ? json.value : "";
            // Only equip_no is required by this action. A body of {"equip_no":"3"} calls
            // SetupsCommand("3", "", "", "", scheme).
            if (String.IsNullOrEmpty(equip_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.SetupsCommand(equip_no, main_instr, mino_instr, value, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 完整的设置参数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup_a(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String set_no = json.set_no;
            // setup_a needs only the device and the setting number. No value is read or sent, so
            // the setting is applied with whatever SetupsCommand1 uses for it.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(set_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.SetupsCommand1(equip_no, set_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 按照设备、设置参数、设置值设置（菜单ID）
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup_b(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String set_no = json.set_no;
            String value = json.value;
            // value is only compared against null, so an empty string is accepted as a setting
            // value. equip_no and set_no must be non-empty. For example,
            // {"equip_no":"2","set_no":"7","value":""} passes, while omitting value returns
            // Code1003.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(set_no) || value == null)
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.SetupsCommand2(equip_no, set_no, value, AuthorizationScheme);
            return dataResult;
        }
        /// <summary>
        /// 按照 命令格式设置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup_c(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String main_instr = json.main_instr;
            String mino_instr = json.mino_instr;
            String value = json.value;
            String type = json.type;
            // All five fields must be present. Every field except value must also be non-empty, so
            // value may be "". type is forwarded unchanged as the fifth argument of
            // SetupsCommand3.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(main_instr) || String.IsNullOrEmpty(mino_instr) || String.IsNullOrEmpty(type) || value == null)
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Argument order matters: device, main instruction, minor instruction, value, then
            // type, followed by the scheme.
            dataResult = RealTimeLib.SetupsCommand3(equip_no, main_instr, mino_instr, value, type, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 控制设置命令，按设备、控制命令、控制参数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup_d(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String main_instr = json.main_instr;
            String mino_instr = json.mino_instr;
            String value = json.value;
            // Same checks as setup_c but without type. value may again be an empty string, while
            // the other three fields may not.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(main_instr) || String.IsNullOrEmpty(mino_instr) || value == null)
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.SetupsCommand4(equip_no, main_instr, mino_instr, value, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取设备所有信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_equip(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            // The whole-table read actions take the field equip_nos, while the single-item actions
            // take equip_no. A body here that sends only equip_no reads equip_nos as null and is
            // rejected with Code1003.
            String equip_no = json.equip_nos;
            if (String.IsNullOrEmpty(equip_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // The first argument names the table. This action uses "Equip", and the sibling
            // actions use "ycp", "yxp" and "SetParm". The same literals appear in the column-name
            // and update actions, so the spellings must stay consistent across all of them.
            dataResult = RealTimeLib.GetSystemConfig("Equip", equip_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取遥测配置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_ycp(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            // Reads equip_nos as in get_equip. Only the table key passed to GetSystemConfig
            // differs.
            String equip_no = json.equip_nos;
            if (String.IsNullOrEmpty(equip_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.GetSystemConfig("ycp", equip_no, AuthorizationScheme);
            return dataResult;
        }
        /// <summary>
        /// 获取遥测单个
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_ycp_single(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String ycp_no = json.ycp_no;
            // Single-point reads need both numbers. An empty ycp_no is rejected here rather than
            // being turned into a whole-device read.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(ycp_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // GetSingleConfig takes the table key, the device number and the item number.
            // get_yxp_single and get_setparm_single pass yxp_no and set_no in that same third
            // position.
            dataResult = RealTimeLib.GetSingleConfig("ycp", equip_no, ycp_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取遥信配置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_yxp(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            // Reads equip_nos as in get_equip, with the table key "yxp".
            String equip_no = json.equip_nos;
            if (String.IsNullOrEmpty(equip_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.GetSystemConfig("yxp", equip_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取遥信配置单点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_yxp_single(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String yxp_no = json.yxp_no;
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(yxp_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // The table key "yxp" must agree with the point number read from yxp_no.
            dataResult = RealTimeLib.GetSingleConfig("yxp", equip_no, yxp_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取设置参数配置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_setparm(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            // Reads equip_nos as in get_equip, with the table key "SetParm".
            String equip_no = json.equip_nos;
            if (String.IsNullOrEmpty(equip_no))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.GetSystemConfig("SetParm", equip_no, AuthorizationScheme);
            return dataResult;
        }
        /// <summary>
        /// 获取设置参数单独配置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_setparm_single(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String equip_no = json.equip_no;
            String set_no = json.set_no;
            // Requires the device number and the setting number. The setting number fills the item
            // slot of GetSingleConfig.
            if (String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(set_no))
            {
                return ApiCode.Code1003(dataResult);
            }
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            dataResult = RealTimeLib.GetSingleConfig("SetParm", equip_no, set_no, AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 获取数据库【Equip】表中的列菜单名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_equip_column()
        {
            // The column-name actions read no body and, unlike the other actions, pass no
            // Authorization scheme to the library. Only the table key reaches SystemSetupsName.
            return RealTimeLib.SystemSetupsName("Equip");
        }

        /// <summary>
        /// 获取数据库【ycp】表中的列菜单名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_ycp_column()
        {
            // Same as get_equip_column with the table key "ycp".
            return RealTimeLib.SystemSetupsName("ycp");
        }

        /// <summary>
        /// 获取数据库【yxp】表中的列菜单名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_yxp_column()
        {
            // Same as get_equip_column with the table key "yxp".
            return RealTimeLib.SystemSetupsName("yxp");
        }

        /// <summary>
        /// 获取数据库【SetParm】表中的列菜单名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_setparm_column()
        {
            // Same as get_equip_column with the table key "SetParm".
            return RealTimeLib.SystemSetupsName("SetParm");
        }

        /// <summary>
        /// 修改数据库【Equip】表中的列的信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object update_equip(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            // update is one string passed whole to SystemSetupsChange. This action checks only
            // that it is non-empty, and its format is up to the library.
            String update = json.update;
            if (String.IsNullOrEmpty(update))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // The argument order differs from GetSystemConfig: the update text comes first and the
            // table key second.
            dataResult = RealTimeLib.SystemSetupsChange(update, "Equip", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 修改数据库【ycp】表中的列的信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object update_ycp(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String update = json.update;
            if (String.IsNullOrEmpty(update))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Same as update_equip with the table key "ycp". Passing the key first instead would
            // send the table name as the update text.
            dataResult = RealTimeLib.SystemSetupsChange(update, "ycp", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 修改数据库【yxp】表中的列的信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object update_yxp(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String update = json.update;
            if (String.IsNullOrEmpty(update))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Same as update_equip with the table key "yxp".
            dataResult = RealTimeLib.SystemSetupsChange(update, "yxp", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 修改数据库【SetParm】表中的列的信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object update_setparm(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String update = json.update;
            if (String.IsNullOrEmpty(update))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Same as update_equip with the table key "SetParm".
            dataResult = RealTimeLib.SystemSetupsChange(update, "SetParm", AuthorizationScheme);
            return dataResult;
        }

        /// <summary>
        /// 查询历史记录
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_ycp_history(JObject obj)
        {
            DataResult dataResult = new DataResult();
            dynamic json = obj;
            String begin_time = json.begin_time;
            String end_time = json.end_time;
            String equip_no = json.equip_no;
            String ycp_no = json.ycp_no;
            // All four fields are required. begin_time and end_time stay raw strings, with no
            // parsing and no ordering check here, so a begin later than the end reaches
            // GetHistoryYCP unchanged.
            if (String.IsNullOrEmpty(begin_time) || String.IsNullOrEmpty(end_time) || String.IsNullOrEmpty(equip_no) || String.IsNullOrEmpty(ycp_no))
                return ApiCode.Code1003(dataResult);
            var AuthorizationScheme = Request.Headers.Authorization.Scheme;
            // Arguments go in the order begin, end, device, point, then the scheme. Swapping the
            // two times would pass them into each other's parameter.
            dataResult = RealTimeLib.GetHistoryYCP(begin_time, end_time, equip_no, ycp_no, AuthorizationScheme);
            return dataResult;
        }
    }
}
