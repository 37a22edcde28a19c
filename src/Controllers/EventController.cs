/*
 * Web API endpoints for alarms, events and drug records. Each action reads fields from a JSON body
 * through a dynamic view, answers with ApiCode.Code1003 when a required field is missing, and
 * otherwise passes the values to EventLib or ServerLib and returns that DataResult. Queries that
 * depend on the caller also pass the scheme part of the Authorization header as the token.
 * Confirming an alarm can first look up phone numbers in the Administrator table. The drug actions
 * build SQL text themselves, with every value passed through SqlText.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;//正则匹配
using System.Web;
using System.Web.Http;

using Newtonsoft.Json.Linq;

using NorreLia.Net;
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using AlarmCenter.DataCenter;

namespace NorreLia.Net.Controllers
{
    public class EventController : ApiAuthController
    {

        /// <summary>
        /// 接警参数信息
        /// </summary>
        [HttpPost]
        public object alarm_config()
        {
            // Takes no request body and returns whatever EventLib gives back as is.
            return NorreLia.Net.LibClass.EventLib.GetAlarmConfig();
        }
        /// <summary>
        /// 实时告警获取
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object real_evt(JObject obj)
        {
            DataResult resultApi = new DataResult();
            // Read through dynamic, a property missing from the body comes back as null, so the
            // empty check below rejects it as well as an empty string.
            dynamic jdyObj = obj;
            string levels = jdyObj.levels;           //报警级别
            if (string.IsNullOrEmpty(levels))
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            // The token is the scheme, the first word of the Authorization header. For
            // "Authorization: abc123" the token is "abc123".
            string token = Request.Headers.Authorization.Scheme;
            resultApi = NorreLia.Net.LibClass.EventLib.GetRealTimeEvent(levels,token);
            return resultApi;
        }

        /// <summary>
        /// 获取报警数量：紧急-重要-普通-提示
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object real_evt_count(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string levels = jdyObj.levels;           //报警级别
            if (string.IsNullOrEmpty(levels))
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            string token = Request.Headers.Authorization.Scheme;
            resultApi = NorreLia.Net.LibClass.EventLib.GetRealTimeEventCount(levels, token);
            return resultApi;
        }
        /// <summary>
        /// 告警确认
        /// </summary>
		[HttpPost]
        [SQLCheckFilter]
        public object confirm_evt(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;

            string msg = jdyObj.msg;
            string shortmsg = jdyObj.shortmsg;
            string tels = jdyObj.tel;
            // Joins the telUser array with "','" so it can be split again below. ["a","b"] gives
            // "a','b". A missing array gives "", which skips the lookup.
            string telUser = string.Join("','", jdyObj.telUser ?? new string[0]);
            string evtname = jdyObj.evtname;
            string time = jdyObj.time;
            string userName = jdyObj.userName;
            if (!string.IsNullOrEmpty(telUser))
            {
                //电话号码拼接方式
                //取出telUser里的所有administrator的值到sql语句中，查找出相应的手机号到tels
                string sql = "select MobileTel from Administrator where Administrator in('" + string.Join("','", telUser.Split(new[] { "','" }, StringSplitOptions.None).Select(SqlText)) + "')";
                DataTable dt = DataCenter.db_proxy.GetDataTableFromSQL(sql);

                string tel = "";
                // Builds a comma-separated list of the found numbers, then drops the trailing
                // comma. Rows "139" and "138" give "139,138".
                int n = dt.Rows.Count;
                for (int i = 0; i < n; i++)
                {
                    string item = dt.Rows[i]["MobileTel"].ToString();
                    tel = tel + item + ",";
                }

                // When no administrator matched, tels keeps the tel value sent in the request.
                if (tel.Length > 0)
                {
                    tel = tel.Substring(0, tel.Length - 1);
                    tels = tel;
                }
            }
            else
            {
                // Without telUser, a missing tel becomes "" rather than null.
                if (string.IsNullOrEmpty(tels))
                {
                    tels = "";
                }
            }

            // Checked after the phone lookup. evtname and time must be non-empty, while msg,
            // shortmsg and userName only have to be present, so an empty string passes.
            if (string.IsNullOrEmpty(evtname) || string.IsNullOrEmpty(time) || msg == null || shortmsg == null || userName == null)
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            resultApi = NorreLia.Net.LibClass.EventLib.EventConfirm(msg, shortmsg, tels, evtname, time, userName);
            return resultApi;
        }
        /// <summary>
        /// 获取设备报警
        /// </summary>
		[HttpPost]
        [SQLCheckFilter]
        public object get_equip_evt(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string times = jdyObj.times;
            string equip_nos = jdyObj.equip_nos;
            if (string.IsNullOrEmpty(times) || string.IsNullOrEmpty(equip_nos))
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            string token = Request.Headers.Authorization.Scheme;
            // The first argument selects the event kind. Here it is "YcYxEvt", and the other two
            // history actions pass "SetEvt" and "SysEvt".
            resultApi = NorreLia.Net.LibClass.EventLib.EventQueryHistory("YcYxEvt", times, equip_nos,token);
            return resultApi;
        }

        /// <summary>
        /// 获取人为操作事件
        /// </summary>
		[HttpPost]
        [SQLCheckFilter]
        public object get_set_evt(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string times = jdyObj.times;
            string equip_nos = jdyObj.equip_nos;
            if (string.IsNullOrEmpty(times) || string.IsNullOrEmpty(equip_nos))
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            string token = Request.Headers.Authorization.Scheme;
            resultApi = NorreLia.Net.LibClass.EventLib.EventQueryHistory("SetEvt", times, equip_nos, token);
            return resultApi;
        }
        /// <summary>
        /// 获取系统事件
        /// </summary>
		[HttpPost]
        [SQLCheckFilter]
        public object get_sys_evt(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string times = jdyObj.times;
            if (string.IsNullOrEmpty(times))
                return NorreLia.Net.LibClass.ApiCode.Code1003(resultApi);     //必填项内容不能为空

            string token = Request.Headers.Authorization.Scheme;
            // System events belong to no equipment, so the equipment list is passed as "".
            resultApi = NorreLia.Net.LibClass.EventLib.EventQueryHistory("SysEvt", times, "", token);
            return resultApi;
        }

        /// <summary>
        /// 二级列表第二页药品类型查询
        /// </summary>
		[HttpPost]
        [SQLCheckFilter]
        public object get_secon_class(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string areaId = jdyObj.areaId;
            // A missing areaId is not rejected. SqlText turns it into "", so the query matches
            // rows with parenId=''.
            string sql = "select * from Area_drug where parenId='" + SqlText(areaId) + "'";
            
            resultApi = NorreLia.Net.LibClass.ServerLib.GetDataTableSQL(sql);
            return resultApi;

        }

        /// <summary>
        /// 传入药品相关数据并写入数据库
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object set_drug_data(JObject obj)
        {
            DataResult resultApi = new DataResult();
            dynamic jdyObj = obj;
            string name = jdyObj.name;
            string jwd = jdyObj.jwd;
            string areaCode = jdyObj.areaCode;
            string addStr = jdyObj.addStr;

            //拼接添加到数据库的sql字符串
            string sql = "insert into DrugManager2 (drugName,drugCenter,areaCore,addStr) values ('" + SqlText(name)+"','"+ SqlText(jwd) + "','" + SqlText(areaCode) + "','" + SqlText(addStr) + "')";


            // Every field is optional. A missing one is stored as an empty string, because SqlText
            // maps null to "".
            resultApi = NorreLia.Net.LibClass.ServerLib.ExecuteSQL(sql);
            return resultApi;
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling each quote, so
        /// O'Brien becomes O''Brien. Null becomes "". The callers add the surrounding quotes
        /// themselves.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
