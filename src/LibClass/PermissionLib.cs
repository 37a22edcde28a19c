/*
 * Turns a web auth token into the signed-in user's rights and serves the database rows those
 * rights allow. The token-reading methods split the token at '-' and pass both parts to
 * ServerLib.UserKeyDecrypt or ServerLib.VerifyService, then take the user name from the result's
 * message. They remove and re-add that user in WebUserDictionary before reading its UserItem.
 * Rights come only from the first entry of Role_List, and each rights method answers "true" for an
 * administrator instead of a list. GetAddinModule and GetEquipPages turn the id lists into queries
 * on GWAddinModule and GWEquipPages, and AddWebRole inserts rows into such a table.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace NorreLia.Net.LibClass
{
    public class PermissionLib:Libs
    {
        /// <summary>
        /// Taken only by UserPermission, which EventLib also calls from inside its own lock.
        /// </summary>
        private static Object _obj = new Object();//锁

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult UserItemList(string auth)
        {
            DataResult rData = new DataResult();
            try
            {
                // A token without '-' leaves item[1] missing, which throws and returns 1004.
                string[] item = auth.Split(new char[] { '-' });
                rData = ServerLib.UserKeyDecrypt(item[0], item[1]);
                string user = rData.message;
                // The user is removed and added again before GetWebUser, so the entry read below
                // is the one just added.
                WebUserDictionary.RemoveUser(user);
                WebUserDictionary.AddUser(user);
                UserItem UI = WebUserDictionary.GetWebUser(user);
                // The password field is blanked on the object before it goes back to the caller.
                UI.UserPWD = "";
                rData.data = UI;
                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }

        }

        /// <summary>
        /// 获取用户设备浏览权限  返回 "true" 表示管理员
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult UserPermission(string auth)
        {
            DataResult rData = new DataResult();
            try
            {
                // The lock covers the decrypt, the dictionary refresh and the list building, so
                // these steps never run at the same time in two UserPermission calls.
                lock (_obj)
                {
                    string[] item = auth.Split(new char[] { '-' });
                    rData = ServerLib.UserKeyDecrypt(item[0], item[1]);
                    string user = rData.message;


                    WebUserDictionary.RemoveUser(user);
                    WebUserDictionary.AddUser(user);

                    UserItem p_user = WebUserDictionary.GetWebUser(user);
                    if (p_user.IsAdministrator == true)
                    {
                        rData.data = "true";
                    }
                    else
                    {
                        // For a non-administrator the format is the browse equipment numbers, then
                        // ';', then the special items. For example, equipment 3 and 7 with item
                        // "5.12" gives "3,7;5.12". A user with neither gets ";", not an empty
                        // string.
                        string list = "";
                        //可浏览设备
                        List<int> equips = p_user.Role_List[0].Browse_Equip_List;
                        foreach (int entry in equips)
                        {
                            list += entry + ",";
                        }
                        list = list.TrimEnd(',');
                        list += ";";

                        //可浏览设备特定项
                        List<string> items = p_user.Role_List[0].Browse_SpecialEquip_List;
                        foreach (string entry in items)
                        {
                            list += entry + ",";
                        }
                        list = list.TrimEnd(',');
                        rData.data = list;
                    }
                    return rData;
                }
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }
        }

        /// <summary>
        /// 获取用户控制权限  返回 "true" 表示管理员
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult UserControlList(string auth)
        {
            DataResult rData = new DataResult();

            try
            {
                string[] item = auth.Split(new char[] { '-' });
                // This method uses VerifyService instead of UserKeyDecrypt and builds the list
                // only when that returns code 200. Any other result is returned unchanged, and no
                // lock is taken.
                rData = ServerLib.VerifyService(item[0], item[1]);

                if (rData.code == 200)
                {
                    string user = rData.message;

                    WebUserDictionary.RemoveUser(user);
                    WebUserDictionary.AddUser(user);

                    UserItem p_user = WebUserDictionary.GetWebUser(user);
                    if (p_user.IsAdministrator == true)
                    {
                        rData.data = "true";
                    }
                    else
                    {
                        // The format matches UserPermission but lists control rights: equipment
                        // numbers, then ';', then set items.
                        string list = "";

                        //可控制设备
                        List<int> equips = p_user.Role_List[0].Control_Equip_List;
                        foreach (int entry in equips)
                        {
                            list += entry + ",";
                        }
                        list = list.TrimEnd(',');
                        list += ";";
                        //可控制设置项
                        List<string> items = p_user.Role_List[0].Control_SetItem_List;
                        foreach (string entry in items)
                        {
                            list += entry + ",";
                        }
                        list = list.TrimEnd(',');
                        rData.data = list;
                    }
                }

                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }
        }

        /// <summary>
        /// 获取附加模块权限  返回 "true" 表示管理员
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult UserItemAddinModule(string auth)
        {
            DataResult rData = new DataResult();
            try
            {
                string[] item = auth.Split(new char[] { '-' });
                rData = ServerLib.UserKeyDecrypt(item[0], item[1]);

                string user = rData.message;

                // data becomes "true", a comma-joined id list, or "" when the user has no add-in
                // modules.
                rData.data = permissionList(user, "AddinModule_List");

                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }

        }

        /// <summary>
        /// 获取浏览页面权限  返回 "true" 表示管理员
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult UserItemBrowsePages(string auth)
        {
            DataResult rData = new DataResult();

            try
            {
                string[] item = auth.Split(new char[] { '-' });
                rData = ServerLib.UserKeyDecrypt(item[0], item[1]);

                string user = rData.message;

                rData.data = permissionList(user, "Browse_Pages_List");

                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }

        }


        /// <summary>
        /// 获取权限列表
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="listName">权限列表名称</param>
        /// <returns></returns>
        private static string permissionList(string userName, string listName)
        {
            AlarmCenter.DataCenter.WebUserDictionary.RemoveUser(userName);
            AlarmCenter.DataCenter.WebUserDictionary.AddUser(userName);

            AlarmCenter.DataCenter.UserItem p_user = AlarmCenter.DataCenter.WebUserDictionary.GetWebUser(userName);

            if (p_user.IsAdministrator == true)
            {
                return "true";
            }
            else
            {
                string list = "";
                // An unrecognised listName leaves the list empty, so a non-administrator gets ""
                // just as if they had no ids.
                if (listName == "AddinModule_List")
                {
                    List<int> ids = p_user.Role_List[0].AddinModule_List;
                    foreach (int entry in ids)
                    {
                        list += entry + ",";
                    }
                }
                else if (listName == "Browse_Pages_List")
                {
                    List<int> ids = p_user.Role_List[0].Browse_Pages_List;
                    foreach (int entry in ids)
                    {
                        list += entry + ",";
                    }
                }


                // This drops the trailing comma, so ids 2 and 9 give "2,9". The check keeps an
                // empty list as "", because Substring with length -1 would throw.
                if (list != "")
                    list = list.Substring(0, list.Length - 1);

                return list;
            }

        }

        /// <summary>
        /// 上传附加模块给web用
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult GetAddinModule(string auth)
        {
            // UserItemAddinModule is reused here, so a failed auth keeps its code and the query is
            // skipped.
            DataResult rData = UserItemAddinModule(auth);

            try
            {
                if (rData.code == 200)
                {
                    string ids = (string)rData.data;
                    string select_sql = "";
                    // "true" selects every module, an empty string means no rights, and anything
                    // else is used directly as the ID list inside in(...).
                    if (ids == "true")
                    {
                        select_sql = "select * from [GWAddinModule]";
                    }
                    else if (ids == "")
                    {
                        // select_sql stays empty in this branch, so the query below is skipped and
                        // the 1005 result is returned.
                        rData = ApiCode.Code1005(rData);//用户没有分配权限
                    }
                    else
                    {
                        select_sql = "select * from [GWAddinModule] where ID in(" + ids + ")";
                    }

                    if (select_sql != "")
                    {
                        DataTable dt = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(select_sql);
                        rData.data = dt;
                    }
                }
                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }
        }

        /// <summary>
        /// 上传浏览页面模块给web用
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult GetEquipPages(string auth)
        {
            // This follows the same three cases as GetAddinModule, but uses the Browse_Pages_List
            // ids and the GWEquipPages table.
            DataResult rData = UserItemBrowsePages(auth);

            try
            {
                if (rData.code == 200)
                {
                    string ids = (string)rData.data;
                    string select_sql = "";
                    if (ids == "true")
                    {
                        select_sql = "select * from [GWEquipPages]";
                    }
                    else if (ids == "")
                    {
                        rData = ApiCode.Code1005(rData);//用户没有分配权限
                    }
                    else
                    {
                        select_sql = "select * from [GWEquipPages] where ID in(" + ids + ")";
                    }

                    if (select_sql != "")
                    {
                        DataTable dt = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(select_sql);
                        rData.data = dt;
                    }
                }
                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }
        }

        /// <summary>
        /// 添加权限表
        /// </summary>
        /// <param name="update">要添加的表</param>
        /// <param name="tableName">表名</param>
        public static DataResult AddWebRole(string update, string tableName)
        {
            DataResult rData = new DataResult();
            try
            {
                // This probe query checks for the WebPage column. A null data result is taken to
                // mean the column is absent, so it is added as char(1) before any insert.
                rData = ServerLib.GetDataTableSQL("select count(*) from " + tableName + " where WebPage='xxx'");
                if (rData.data == null)
                {
                    ServerLib.ExecuteSQL("alter table " + tableName + " add WebPage char(1)");
                }

                // Each '|'-separated segment is the full value list for one row, in the column
                // order ID, Name, ClassName or Pages, MultiScreens, WebPage. For example, "a|b"
                // runs two inserts.
                string[] list = update.Split(new char[] { '|' });
                int count = 0;


                string columnName = "";
                // GWAddinModule rows keep their third value in ClassName; every other table name
                // is assumed to use Pages.
                if (tableName == "GWAddinModule")
                {
                    columnName = "ClassName";
                }
                else
                {
                    columnName = "Pages";
                }

                for (int i = 0; i < list.Length; i++)
                {
                    DataResult d_Result = ServerLib.ExecuteSQL("insert into " + tableName + "(ID,Name," + columnName + ",MultiScreens,WebPage) values(" + list[i] + ")");
                    // count is the sum of the integer each ExecuteSQL call returns in data, cast
                    // directly to int.
                    count += (int)d_Result.data;
                }
                rData.data = count;
                return rData;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(),"");
                return ApiCode.Code1004(rData, ex.ToString());
            }
        }
    }
}
