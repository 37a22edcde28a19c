/*
 * Serves request handlers that check a caller's auth token and then read or change live equipment
 * data, configuration tables and history curves through DataCenter. Each public method starts from
 * a DataResult built by PermissionLib and does its work only when that result's code is 200. It
 * then reads the result's data string: the literal "true" grants access to everything, and any
 * other value is treated as an equipment list that limits what the caller may see or control.
 * Reads return their payload in result.data, and writes send commands through DataCenter.proxy or
 * run UPDATE statements. Caught exceptions are logged and returned as ApiCode.Code1004 results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using Newtonsoft.Json;

namespace NorreLia.Net.LibClass
{
    /// <summary>
    /// Declares no fields of its own; every member is static and works only through DataCenter,
    /// Proxy_DataCenter, PermissionLib and the Libs helpers.
    /// </summary>
    public class RealTimeLib : Libs
    {

        #region 树 

        /// <summary>
        /// Returns the equipment tree stored in GWEquipTree.xml. Callers with full access get it
        /// whole, and restricted callers get it pruned by GWEquipTreeLists. A failed permission
        /// check returns the permission result unchanged.
        /// </summary>
        public static DataResult GWEquipTreeList(string auth) {
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    // The data file path is joined with backslashes onto the application root
                    // reported by the proxy, so the layout is Windows-style.
                    String xmlpath = DataCenter.proxy.GetApplicationRootPath();
                    xmlpath = xmlpath + "\\data\\AlarmCenter\\GWEquipTree.xml";
                    // The file is read as bytes through db_proxy and wrapped in a MemoryStream so
                    // that XmlDocument can parse it from a stream.
                    byte[] byteArray = DataCenter.db_proxy.ReadAllBytesFromFile(xmlpath);

                    Stream xmlsstream = new MemoryStream(byteArray);
                    XmlDocument xmlsdoc = new XmlDocument();
                    xmlsdoc.Load(xmlsstream);
                    // Only the root element's inner XML is handed to the deserializer, so the root
                    // tag itself is not part of the string passed on.
                    string xmlStr = xmlsdoc.DocumentElement.InnerXml;

                    GWEquipTreeItem gwequiptreeitem = Libs.meth.DeserializeObject<GWEquipTreeItem>(xmlStr);

                    // The permission data is the literal "true" for unrestricted callers; anything
                    // else is an equipment list string.
                    if ((string)result.data == "true")
                    {
                        result.data = gwequiptreeitem;
                    }
                    else {
                        string[] equip_no_list = Libs.meth.EquipList((string)result.data);
                        // Pruning overwrites the child arrays of the freshly deserialized object.
                        // Because the file is read again on each call, later requests still start
                        // from the full tree. The top-level item itself is always returned, even
                        // if none of its children survive.
                        gwequiptreeitem.GWEquipTreeItems = GWEquipTreeLists(gwequiptreeitem.GWEquipTreeItems, equip_no_list);

                        result.data = gwequiptreeitem;
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                // Code1004 receives the result as it stood when the exception was thrown, together
                // with the full exception text.
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// Recursively filters a tree level and returns a new array in the original order. A leaf
        /// (child array null) is kept only if its EquipNo equals an entry of equip_no_list as a
        /// string. A branch is kept only if at least one descendant survives. Example: branch A
        /// with leaves 1 and 2, branch B with leaf 3, and list {"2"} give [A with children [2]],
        /// and B is dropped.
        /// </summary>
        private static GWEquipTreeItem[] GWEquipTreeLists(GWEquipTreeItem[] tree, string[] equip_no_list)
        {
            List<GWEquipTreeItem> items = new List<GWEquipTreeItem>();
            foreach (GWEquipTreeItem gweq in tree) {
                // The leaf test checks for null, not for an empty array. A branch whose child
                // array is empty recurses to an empty result and is dropped by the length check
                // below.
                if (gweq.GWEquipTreeItems == null)
                {
                    //循环目前已有设备list
                    foreach (string equip_no in equip_no_list)
                    {
                        // This is an exact string match, so "07" in the list would not match an
                        // EquipNo of "7".
                        if (gweq.EquipNo == equip_no)
                        {
                            items.Add(gweq);
                            break;
                        }
                    }
                }
                else {
                    // The child array is replaced before its length is tested, so a kept branch
                    // carries only its permitted descendants.
                    gweq.GWEquipTreeItems = GWEquipTreeLists(gweq.GWEquipTreeItems, equip_no_list);
                    if (gweq.GWEquipTreeItems.Length > 0) {
                        items.Add(gweq);
                    }
                }
            }

            return items.ToArray();
        }
        #endregion

        #region 实时 设备&&遥测&&遥信

        /// <summary>
        /// 实时-所有情况
        /// </summary>
        /// <returns></returns>
        public static DataResult GetEquipAllState(string auth) {

            // Lists the live equipment objects from Proxy_DataCenter.EqpItemDict. These are all of
            // them for unrestricted callers, or only those whose number appears in the caller's
            // list.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    // Reads the shared live dictionary directly. The output follows the
                    // dictionary's value enumeration order, not the order of the permission list.
                    Dictionary<int, myEquipItem> _myEquipItemsDict = Proxy_DataCenter.EqpItemDict;
                    List<myProxy_EquipItem> _myProxy_EquipItem = new List<myProxy_EquipItem>();

                    string eqnolist = (string)result.data;
                    if (eqnolist != "true")
                    {
                        // The permission string is split into equipment number strings by
                        // Libs.meth.EquipList.
                        string[] list = Libs.meth.EquipList(eqnolist);
                        foreach (myEquipItem li in _myEquipItemsDict.Values)
                        {
                            foreach (string l in list)
                            {
                                // Each list entry is parsed as an int on every comparison. A
                                // non-numeric entry throws FormatException, which ends up as
                                // Code1004. Unlike the string comparisons elsewhere, "07" here
                                // matches equipment 7.
                                if (li.EquipItem.m_iEquipNo == int.Parse(l))
                                {
                                    _myProxy_EquipItem.Add(li.EquipItem);
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        foreach (myEquipItem li in _myEquipItemsDict.Values)
                        {
                            _myProxy_EquipItem.Add(li.EquipItem);
                        }
                    }
                    // result.data is overwritten with the collected items, so the permission
                    // string is no longer available after this point.
                    result.data = _myProxy_EquipItem;
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }

        /// <summary>
        /// 实时设备信息
        /// </summary>
        /// <returns></returns>
        public static DataResult GetEquipItemState(string equip_no, string auth) {
            // Returns the full live object for one equipment number. A restricted caller must have
            // that exact number string in its list, or it gets Code1005.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    // The number is parsed before the permission check, so a non-numeric equip_no
                    // ends in Code1004 rather than Code1005.
                    int eq_index = int.Parse(equip_no);
                    myEquipItem myei;


                    string eqnolist = (string)result.data;
                    if (eqnolist != "true")
                    {
                        string[] list = Libs.meth.EquipList(eqnolist);
                        bool denied = true;
                        foreach (string l in list)
                        {
                            // Entries are compared with the raw request string, so "007" is denied
                            // even when "7" is permitted.
                            if (l == equip_no)
                            {
                                denied = false;
                                break;
                            }
                        }
                        if (denied) {
                            return ApiCode.Code1005(result);
                        }
                    }

                    // The dictionary indexer throws KeyNotFoundException for a number it does not
                    // hold, which the catch turns into Code1004.
                    myei = Proxy_DataCenter.EqpItemDict[eq_index];

                    result.data = myei;
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 获取实时 设备信息&&YX&&YC
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="ycyx_no"></param>
        /// <param name="type"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult GetEquipItemYCYXState(string equip_no, string ycyx_no, string type, string auth)
        {
            // Uses the same permission check as GetEquipItemState, then returns one item from the
            // equipment's YC or YX dictionary instead of the whole equipment.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    int eq_index = int.Parse(equip_no);
                    myEquipItem myei;

                    string eqnolist = (string)result.data;
                    if (eqnolist != "true")
                    {
                        string[] list = Libs.meth.EquipList(eqnolist);
                        bool denied = true;
                        foreach (string l in list)
                        {
                            if (l == equip_no)
                            {
                                denied = false;
                                break;
                            }
                        }
                        if (denied)
                        {
                            return ApiCode.Code1005(result);
                        }
                    }

                    myei = Proxy_DataCenter.EqpItemDict[eq_index];
                    //获得遥测
                    if (type == "ycp")
                    {
                        // ycyx_no must parse as an int and exist as a key. Otherwise the parse or
                        // the indexer throws and the caller gets Code1004.
                        myProxy_YCItem result_ins = myei.YCItemDict[int.Parse(ycyx_no)];
                        result.data = result_ins;
                    }
                    else {
                        myProxy_YXItem result_ins = myei.YXItemDict[int.Parse(ycyx_no)];
                        result.data = result_ins;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }

        /// <summary>
        /// 数值计算
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult ExpressionEval(string expression, string auth) {
            // Evaluates an expression string and returns its Result. Only unrestricted callers
            // ("true") may do this; a restricted caller gets Code1005 even though its permission
            // check succeeded.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    if ((string)result.data == "true") {
                        // A new evaluator is built for each request; Result is read only after
                        // Evaluate has run.
                        ExpressionEvaluation.ExpressionEval ex = new ExpressionEvaluation.ExpressionEval(false);
                        ex.Expression = expression;
                        ex.Evaluate();

                        result.data = ex.Result;
                    }
                    else
                    {
                        result = ApiCode.Code1005(result);
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="main_instruction"></param>
        /// <param name="minor_instruction"></param>
        /// <param name="value"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SetupsCommand(string equip_no, string main_instruction, string minor_instruction, string value, string auth)
        {
            // Sends a parameter command through SetParm. Permission comes from UserControlList
            // rather than UserPermission, and result.message is taken as the user name passed to
            // the proxy. On success the result becomes Code201. A restricted caller whose list
            // lacks equip_no gets Code1005.
            DataResult result = PermissionLib.UserControlList(auth);
            try
            {
                if (result.code == 200)
                {
                    // The number is parsed before the permission check, so bad input yields
                    // Code1004, not Code1005.
                    int eq_index = int.Parse(equip_no);
                    String userNm = result.message;
                    if ((string)result.data == "true")
                    {
                        //调用方法
                        DataCenter.proxy.SetParm(eq_index, main_instruction, minor_instruction, value, userNm);
                        // The Code201 status also serves as the success marker that the restricted
                        // branch tests after its loop.
                        result = ApiCode.Code201(result);
                    }
                    else
                    {
                        string[] list = Libs.meth.EquipList((string)result.data);
                        foreach (string l in list)
                        {
                            if (l == equip_no)
                            {
                                //调用方法
                                DataCenter.proxy.SetParm(eq_index, main_instruction, minor_instruction, value, userNm);
                                result = ApiCode.Code201(result);
                                break;
                            }
                        }
                        // If the code is still 200 here, no list entry matched; an empty list ends
                        // the same way.
                        if (result.code != 201)
                        {
                            result = ApiCode.Code1005(result);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 设置参数非设备
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="set_no"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SetupsCommand1(string equip_no, string set_no, string auth)
        {
            // Runs a stored set_no entry through SetParm1 without instruction strings. Restricted
            // callers are checked against "equip.set" keys rather than bare equipment numbers.
            DataResult result = PermissionLib.UserControlList(auth);
            try
            {
                if (result.code == 200)
                {
                    int eq_index = int.Parse(equip_no);
                    int setNo = int.Parse(set_no);
                    string userNm = result.message;

                    if ((string)result.data == "true")
                    {
                        //调用方法
                        DataCenter.proxy.SetParm1(eq_index, setNo, userNm);
                        result = ApiCode.Code201(result);
                    }
                    else
                    {
                        // Only the second array returned by EquipListSp is used. If it returns
                        // fewer than two arrays, the index throws and the caller gets Code1004.
                        string[][] list = Libs.meth.EquipListSp((string)result.data);

                        foreach (string l in list[1])
                        {
                            // The key is built from the raw request strings. For example, equip_no
                            // "12" and set_no "3" must match "12.3" exactly, so "012" and "3"
                            // would not match even though both parse the same.
                            if (l == equip_no + "." + set_no)
                            {
                                //调用方法
                                DataCenter.proxy.SetParm1(eq_index, setNo, userNm);
                                result = ApiCode.Code201(result);
                                break;
                            }
                        }
                        if (result.code != 201)
                        {
                            result = ApiCode.Code1005(result);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 调度
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="set_no"></param>
        /// <param name="value"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SetupsCommand2(string equip_no, string set_no, string value, string auth)
        {
            // Same permission flow as SetupsCommand1, but it forwards a value and a false flag to
            // SetParm1_1.
            DataResult result = PermissionLib.UserControlList(auth);
            try
            {
                if (result.code == 200)
                {
                    int eq_index = int.Parse(equip_no);
                    int setNo = int.Parse(set_no);
                    string userNm = result.message;


                    if ((string)result.data == "true")
                    {
                        //调用方法
                        DataCenter.proxy.SetParm1_1(eq_index, setNo, value, userNm, false);
                        result = ApiCode.Code201(result);
                    }
                    else
                    {
                        string[][] list = Libs.meth.EquipListSp((string)result.data);

                        // The same "equip.set" key test as SetupsCommand1 applies here; a match
                        // sends the command once and stops the loop.
                        foreach (string l in list[1])
                        {
                            if (l == equip_no + "." + set_no)
                            {
                                //调用方法
                                DataCenter.proxy.SetParm1_1(eq_index, setNo, value, userNm, false);
                                result = ApiCode.Code201(result);
                                break;
                            }
                        }
                        if (result.code != 201)
                        {
                            result = ApiCode.Code1005(result);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 多种os模式
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="main_instruction"></param>
        /// <param name="minor_instruction"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SetupsCommand3(string equip_no, string main_instruction, string minor_instruction, string value, string type, string auth)
        {
            // Same equipment-level permission flow as SetupsCommand, but it forwards the extra
            // type string to SetParm2.
            DataResult result = PermissionLib.UserControlList(auth);
            try
            {
                if (result.code == 200)
                {
                    int eq_index = int.Parse(equip_no);
                    String userNm = result.message;

                    if ((string)result.data == "true")
                    {
                        //调用方法
                        DataCenter.proxy.SetParm2(eq_index, main_instruction, minor_instruction, value, type, userNm);
                        result = ApiCode.Code201(result);
                    }
                    else
                    {
                        // Restricted callers need the exact equip_no string in their list;
                        // otherwise the code stays 200 and becomes Code1005 below.
                        string[] list = Libs.meth.EquipList((string)result.data);
                        foreach (string l in list)
                        {
                            if (l == equip_no)
                            {
                                //调用方法
                                DataCenter.proxy.SetParm2(eq_index, main_instruction, minor_instruction, value, type, userNm);
                                result = ApiCode.Code201(result);
                                break;
                            }
                        }
                        if (result.code != 201)
                        {
                            result = ApiCode.Code1005(result);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 没给确定权限
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="main_instruction"></param>
        /// <param name="minor_instruction"></param>
        /// <param name="value"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SetupsCommand4(string equip_no, string main_instruction, string minor_instruction, string value, string auth)
        {
            // Same equipment-level permission flow as SetupsCommand, but it calls SetParm_1 with a
            // false flag added after the user name.
            DataResult result = PermissionLib.UserControlList(auth);
            try
            {
                if (result.code == 200)
                {
                    int eq_index = int.Parse(equip_no);
                    String userNm = result.message;

                    if ((string)result.data == "true")
                    {
                        //调用方法
                        DataCenter.proxy.SetParm_1(eq_index, main_instruction, minor_instruction, value, userNm,false);
                        result = ApiCode.Code201(result);
                    }
                    else
                    {
                        string[] list = Libs.meth.EquipList((string)result.data);
                        foreach (string l in list)
                        {
                            if (l == equip_no)
                            {
                                //调用方法
                                DataCenter.proxy.SetParm_1(eq_index, main_instruction, minor_instruction, value, userNm, false);
                                result = ApiCode.Code201(result);
                                break;
                            }
                        }
                        if (result.code != 201)
                        {
                            result = ApiCode.Code1005(result);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }
        #endregion

        #region 系统配置
        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        public static DataResult GetSystemConfig(string table_name,string equip_no_list, string auth)
        {
            // Returns configuration rows from one of the four tables for the requested equipment
            // numbers. For restricted callers, equip_no_list is first narrowed by EquipListUser.
            // If nothing remains, Code1005 is returned.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    if ((string)result.data != "true") {
                        string eqnolist = (string)result.data;
                        equip_no_list = Libs.meth.EquipListUser(eqnolist, equip_no_list);

                    }

                    // An empty equip_no_list yields Code1005 for unrestricted callers too, since
                    // the check runs on both paths.
                    if (equip_no_list == "")
                    {
                        result = ApiCode.Code1005(result);
                    }
                    else {
                        // The WHERE condition text comes from Libs.meth.ConditionEquipNo, and each
                        // table has its own sort order on equip_no plus its item number.
                        string conditionStr = Libs.meth.ConditionEquipNo(equip_no_list);
                        string sqlStr = "";
                        // table_name must be exactly "Equip", "ycp", "yxp" or "SetParm". Any other
                        // value leaves sqlStr as an empty string, which is still passed to
                        // GetDataTableFromSQL.
                        if (table_name == "Equip")
                        {
                            sqlStr = "select * from Equip where " + conditionStr + " order by equip_no asc";
                        }
                        else if (table_name == "ycp")
                        {
                            sqlStr = "select * from ycp where " + conditionStr + " order by equip_no,yc_no asc";
                        }
                        else if (table_name == "yxp")
                        {
                            sqlStr = "select * from yxp where " + conditionStr + " order by equip_no,yx_no asc";
                        }
                        else if (table_name == "SetParm")
                        {
                            sqlStr = "select * from SetParm where " + conditionStr + " order by equip_no,set_no asc";
                        }

                        DataTable datatable = DataCenter.db_proxy.GetDataTableFromSQL(sqlStr);
                        result.data = datatable;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 获取获取单条数据
        /// </summary>
        /// <returns></returns>
        public static DataResult GetSingleConfig(string table_name, string equip_no, string ycyxset_no, string auth)
        {
            // Returns one configuration row for an equipment number and an item number in ycp, yxp
            // or SetParm. Invalid numbers or a number not permitted to the caller give Code1005.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    int equipNoValue;
                    // The number is normalized through int.TryParse, so "007" becomes "7" and
                    // non-numeric input becomes an empty string before the permission filter sees
                    // it.
                    equip_no = int.TryParse(equip_no, out equipNoValue) ? equipNoValue.ToString() : "";

                    if ((string)result.data != "true")
                    {
                        string eqnolist = (string)result.data;
                        equip_no = Libs.meth.EquipListUser(eqnolist, equip_no);
                    }

                    int setNoValue;
                    // Both numbers must be integers by this point, so only digits and an optional
                    // sign reach the SQL text built below.
                    if (equip_no == "" || !int.TryParse(ycyxset_no, out setNoValue))
                    {
                        result = ApiCode.Code1005(result);
                    }
                    else
                    {
                        string sqlStr = "";
                        // "Equip" is not handled here, so a request for it, or for any unknown
                        // table, leaves sqlStr empty.
                        if (table_name == "ycp")
                        {
                            sqlStr = "select * from ycp where equip_no=" + equip_no + " and yc_no=" + setNoValue + " order by equip_no,yc_no asc";
                        }
                        else if (table_name == "yxp")
                        {
                            sqlStr = "select * from yxp where equip_no=" + equip_no + " and yx_no=" + setNoValue + " order by equip_no,yx_no asc";
                        }
                        else if (table_name == "SetParm")
                        {
                            sqlStr = "select * from SetParm where equip_no=" + equip_no + " and set_no=" + setNoValue + " order by equip_no,set_no asc";
                        }

                        DataTable datatable = DataCenter.db_proxy.GetDataTableFromSQL(sqlStr);
                        result.data = datatable;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 获取数据表的表头
        /// </summary>
        /// <returns></returns>
        public static DataResult SystemSetupsName(string tableName) {
            // Needs no auth. Returns a list holding two parallel arrays for the named table:
            // database column names first, then display labels in the same positions. An unknown
            // table yields an empty list. updateJSON uses the first array as its whitelist of
            // columns that may be updated.
            DataResult result = new DataResult();
            try
            {
                List<string[]> strlist = new List<string[]>();
                if (tableName == "Equip")
                {
                    // The Equip column list includes equip_no itself, so updateJSON can also
                    // rewrite a row's equipment number.
                    string[] str1 = new string[] { "equip_no", "equip_nm", "related_pic", "related_video", "ZiChanID", "PlanNo", "equip_detail", "acc_cyc", "proc_advice", "out_of_contact", "contacted", "event_wav", "communication_drv", "local_addr", "equip_addr", "communication_param", "communication_time_param", "AlarmRiseCycle", "raw_equip_no", "tabname", "attrib", "SafeTime", "alarm_scheme" };
                    string[] str2 = new string[] { "设备号", "设备名", "关联界面", "关联视频", "资产编号", "预案号", "设备属性", "通讯刷新周期", "通故障处理意见", "故障提示", "故障恢复提示", "报警声音文件", "驱动文件", "通讯端口", "设备地址", "通讯参数", "通讯时间参数", "报警升级周期（分钟）", "模板设备号", "附表名称", "属性", "安全时段", "报警方式" };
                    strlist.Add(str1);
                    strlist.Add(str2);
                }
                else if (tableName == "ycp")
                {
                    string[] str1 = new string[] { "equip_no", "yc_no", "yc_nm", "val_min", "restore_min", "restore_max", "val_max", "unit",
                                                    "related_pic", "related_video", "ZiChanID", "PlanNo", "curve_rcd", "mapping", "curve_limit",
                                                    "yc_min", "yc_max", "physic_min", "physic_max", "val_trait", "main_instruction", "minor_instruction", "alarm_acceptable_time",
                                                    "restore_acceptable_time", "alarm_repeat_time", "proc_advice", "lvl_level", "AlarmRiseCycle", "outmin_evt", "outmax_evt",
                                                    "wave_file", "alarm_shield", "SafeTime", "alarm_scheme" };
                    string[] str2 = new string[] { "设备号", "模拟量编号", "模拟量名称", "下限值", "回复下限值", "回复上限值", "上限值", "单位",
                                                    "关联页面", "关联视频", "资产编号", "预案号", "曲线记录", "比例变换", "曲线记录阈值",
                                                    "实测最小值", "实测最大值", "最小值", "最大值", "属性值", "操作命令", "操作参数", "越线滞纳时间（秒）",
                                                    "恢复滞纳时间（秒）", "重复报警时间（分钟）", "处理意见", "报警级别", "报警升级周期", "越下限事件", "越上限事件",
                                                    "声音文件", "报警屏蔽", "安全时段", "报警方式"};
                    strlist.Add(str1);
                    strlist.Add(str2);
                }
                else if (tableName == "yxp")
                {
                    string[] str1 = new string[] { "equip_no", "yx_no", "yx_nm", "evt_01", "evt_10", "related_pic", "related_video", "ZiChanID", "PlanNo", "inversion", "proc_advice_r", "proc_advice_d",
                                                        "level_r", "level_d", "initval", "val_trait", "main_instruction", "minor_instruction", "alarm_acceptable_time", "restore_acceptable_time",
                                                        "alarm_repeat_time", "wave_file", "alarm_shield", "AlarmRiseCycle", "SafeTime", "alarm_scheme" };
                    string[] str2 = new string[] { "设备号", "状态量编号", "状态量名称", "0-1事件", "1-0事件", "关联页面", "关联视频", "资产编号", "预案号", "取反", "处理意见0-1", "处理意见1-0",
                                                    "0-1级别", "1-0级别", "初始状态", "属性值", "操作命令", "操作参数", "越线滞纳时间（秒）", "恢复滞纳时间（秒）",
                                                    "重复报警时间（分钟）", "声音文件", "报警屏蔽", "报警升级周期（分钟）", "安全时段", "报警方式" };
                    strlist.Add(str1);
                    strlist.Add(str2);
                }
                else if (tableName == "SetParm")
                {
                    string[] str1 = new string[] { "equip_no", "set_no", "set_nm", "set_type", "main_instruction", "minor_instruction", "record", "action", "value", "canexecution" };
                    string[] str2 = new string[] { "设备号", "设置号", "设置名称", "设置类型", "操作命令", "操作参数", "记录", "动作", "值", "是否可以执行" };
                    strlist.Add(str1);
                    strlist.Add(str2);
                }

                result.data = strlist;
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result,ex.ToString());
            }
        }

        /// <summary>
        /// 系统设置-修改配置
        /// </summary>
        /// <param name="jsonChange"></param>
        /// <param name="tableName"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult SystemSetupsChange(string jsonChange, string tableName, string auth)
        {
            // Applies a JSON batch of single-field edits to a configuration table. It passes the
            // caller's permission string down so each row can be checked, and returns the number
            // of rows whose UPDATE changed at least one record.
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    string eqnolist = (string)result.data;
                    result.data = updateJSON(jsonChange,tableName, eqnolist);
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }

        /// <summary>
        /// Converts the JSON into a DataTable whose columns are read by position. For Equip, the
        /// columns are equip_no, field, value; for other tables they are equip_no, item number,
        /// field, value. Rows that fail the permission check, number parsing or field lookup are
        /// skipped without error. Example: ["5","3","val_max","80"] for ycp gives "update ycp set
        /// val_max=80 where equip_no=5 and yc_no=3".
        /// </summary>
        private static int updateJSON(string jsonChange, string tableName, string eqnolist) {
            DataTable dt = DatatableAndJson.ToDataTable(jsonChange);
            int count = 0;
            List<string[]> tableColumns = (List<string[]>)SystemSetupsName(tableName).data;
            // An unknown table yields an empty whitelist, so every row is skipped and the count
            // stays 0. The null check also covers a SystemSetupsName call that failed and left
            // data null.
            string[] columnNames = (tableColumns != null && tableColumns.Count > 0) ? tableColumns[0] : new string[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];

                if (eqnolist != "true")
                {
                    // The row's equipment number is run through EquipListUser; an empty result
                    // means the caller may not edit it.
                    string edlist = Libs.meth.EquipListUser(eqnolist, dr.ItemArray[0].ToString());
                    if (edlist == "")
                    {
                        continue;
                    }
                }


                int equipNo;
                // The SQL uses the parsed integer, not the raw cell text.
                if (!int.TryParse(dr.ItemArray[0].ToString().Trim(), out equipNo))
                {
                    continue;
                }

                string updateSql = "";
                if (tableName == "Equip")
                {
                    // Replaces the field name with the whitelist's own spelling; for example
                    // "EQUIP_NM" becomes "equip_nm". A field not in the list skips the row.
                    string columnName = ResolveColumnName(columnNames, dr.ItemArray[1].ToString());
                    if (columnName == null)
                    {
                        continue;
                    }
                    updateSql = "update " + tableName + " set " + columnName + "=" + SqlValueLiteral(dr.ItemArray[2].ToString()) + " where equip_no=" + equipNo + "";
                }
                else
                {
                    string columnName = ResolveColumnName(columnNames, dr.ItemArray[2].ToString());
                    int itemNo;
                    if (columnName == null || !int.TryParse(dr.ItemArray[1].ToString().Trim(), out itemNo))
                    {
                        continue;
                    }
                    updateSql = "update " + tableName + " set " + columnName + "=" + SqlValueLiteral(dr.ItemArray[3].ToString()) + " where equip_no=" + equipNo + "";
                    if (tableName == "ycp")
                    {
                        updateSql = updateSql + " and yc_no=" + itemNo + "";
                    }
                    else if (tableName == "yxp")
                    {
                        updateSql = updateSql + " and yx_no=" + itemNo + "";
                    }
                    else
                    {
                        updateSql = updateSql + " and set_no=" + itemNo + "";
                    }
                }

                int result = DataCenter.db_proxy.ExecuteSQL(updateSql);
                // A statement that runs but matches no record is not counted.
                if (result > 0)
                {
                    count++;
                }

            }
            return count;
        }

        /// <summary>
        /// Finds the requested field among the allowed column names, ignoring surrounding spaces
        /// and case. It returns the list's own spelling, or null when there is no match.
        /// </summary>
        private static string ResolveColumnName(string[] columnNames, string name)
        {
            string trimmed = name.Trim();
            return columnNames.FirstOrDefault(c => string.Equals(c, trimmed, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Turns a cell value into SQL literal text. Numeric text is returned as is, for example
        /// "-2" or "1.5e3", and the word null becomes the null keyword. Text already quoted with
        /// only doubled inner quotes is kept. Anything else is quoted with its apostrophes doubled:
        /// O'Brien becomes 'O''Brien'.
        /// </summary>
        private static string SqlValueLiteral(string value)
        {
            string text = value.Trim();
            decimal number;
            // The invariant culture is used so that "1.5" counts as a number regardless of server
            // locale. Thousands separators are not accepted under NumberStyles.Float, so "1,000"
            // is quoted as text.
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return text;
            }
            if (string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
            {
                return "null";
            }
            // A value like 'it''s' is accepted as already quoted. A value like 'a'b' contains a
            // lone inner quote, so it falls through and is quoted again, giving '''a''b'''.
            if (text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\''
                && !text.Substring(1, text.Length - 2).Replace("''", "").Contains("'"))
            {
                return text;
            }
            // This branch escapes the untrimmed value, so leading and trailing spaces are kept
            // inside the quotes.
            return "'" + value.Replace("'", "''") + "'";
        }

        #endregion

        #region 历史曲线&&YCP



        /// <summary>
        /// Returns history points for one YC number of one equipment in a time range. Restricted
        /// callers must pass the EquipListUser filter or they get Code1005.
        /// </summary>
        public static DataResult GetHistoryYCP(string beginDT,string endDT,string equip_no,string ycpno,string auth) {
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                 
                    string eqnolist = (string)result.data;

                    if (eqnolist == "true")
                    {
                        result.data = historyYCP(beginDT, endDT, equip_no, ycpno);
                    }
                    else
                    {
                        // equip_no is replaced by the filtered value, which is what historyYCP
                        // then parses.
                        equip_no = Libs.meth.EquipListUser(eqnolist, equip_no);
                        if (equip_no == "")
                        {
                            result = ApiCode.Code1005(result);
                        }
                        else {
                            result.data = historyYCP(beginDT, endDT, equip_no, ycpno);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }

        /// <summary>
        /// Loads raw curve points from DataCenter and converts them to string-based HistoryYCP
        /// records. Points whose value is NaN are dropped. Date strings are parsed and formatted in
        /// the server's current culture. Unparseable dates or numbers throw, and the caller's catch
        /// turns that into Code1004.
        /// </summary>
        private static object historyYCP(string beginDT, string endDT, string equip_no, string ycpno) {
            DateTime startTime = Convert.ToDateTime(beginDT);
            DateTime endTime = Convert.ToDateTime(endDT);
            // The constant 1 is passed through unchanged; the equipment and YC numbers must be
            // plain integers or int.Parse throws.
            List<DataCenter.mySeriesPoint> values = DataCenter.LoadHistoryCurveData(startTime, endTime, 1, int.Parse(equip_no), int.Parse(ycpno));
            
            List<HistoryYCP> historyYCPs = new List<HistoryYCP>();
            foreach (DataCenter.mySeriesPoint msp in values) {
                if (!double.IsNaN(msp.value)) {
                    HistoryYCP his = new HistoryYCP();
                    // Point times are stored as OLE Automation dates, so FromOADate restores the
                    // DateTime before it is formatted.
                    his.datetime = DateTime.FromOADate(msp.datetime).ToString();
                    his.mySeriesPointType = msp.mySeriesPointType + "";
                    his.value = msp.value + "";
                    historyYCPs.Add(his);
                }
            }
            return historyYCPs;
        }

        #endregion
    }
}
