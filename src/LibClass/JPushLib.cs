/*
 * Registers phone push IDs against users in the GW_PushMessage table and sends JPush alert
 * notifications to chosen registration IDs. AddPushID first calls PushInit, which makes sure the
 * table exists, and then checks the auth token to get the user name before it inserts or updates
 * that device's row. SendMessageForID lets only administrators send; it builds the payload with
 * PushObject_id_Alert and sends it through one static JPush client built from app settings. Errors
 * are logged through the inherited ErrorLog and returned as Code1004 results.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Configuration;

namespace NorreLia.Net.LibClass
{
    public class JPushLib : Libs
    {
         private static  bool PushInit()
        {
            try {
               // This is a probe query. A null DataTable is taken to mean the table is missing,
               // and only then is the table created.
               string selectSql = "select count(*) from GW_PushMessage where id='xxx'";
               DataTable dtb = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(selectSql);
                if (dtb == null)
                {
                string sql = "CREATE TABLE GW_PushMessage("; 
                    sql +="id varchar(30) PRIMARY KEY NOT NULL,"; 
                    sql +="name varchar(30),"; 
                    sql +="phoneName varchar(30),"; 
                    sql +="phoneModel varchar(15),"; 
                    sql += "phoneVersion varchar(15)"; 
                    sql +=")";
                    AlarmCenter.DataCenter.DataCenter.db_proxy.ExecuteSQL(sql);
                }
                return true;

            }catch(Exception ex){
                ErrorLog(ex.ToString());
                return false;
                }
        }
        /// <summary>
        /// SQL 字符串转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. For
            // example, it's becomes it''s. A null input stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 添加设备的推送id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="phoneName"></param>
        /// <param name="phoneModel"></param>
        /// <param name="phoneVersion"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static Models.DataResult AddPushID(string id,string phoneName,string phoneModel,string phoneVersion,string auth)
        {
            Models.DataResult df = new Models.DataResult ();
             bool ret = PushInit();
            if (ret)
            {

                try
                {
                    // The auth value is two parts joined by '-'. With fewer than two pieces,
                    // indexing throws and the catch below returns Code1004.
                    string[] authArr = auth.Split('-');
                    df = ServerLib.UserKeyDecrypt(authArr[0], authArr[1]);
                    if (df.code != 200)
                    {
                        return df;
                    }
                    // On success, the decryption result carries the user name in message. The same
                    // df object is reused and returned, so the caller gets that code and message.
                    string userName = df.message;

                    string sql = "";
                   string selectSql = "select * from GW_PushMessage where id='" + SqlEscape(id) + "'";
                   DataTable dtb = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(selectSql);
                    // This is an upsert keyed on the push id. A new id is inserted. An existing id
                    // is reassigned to the current user and gets the new phone details.
                    if (dtb == null || dtb.Rows.Count < 1)
                    {
                        sql = "insert into GW_PushMessage(id,name,phoneName,phoneModel,phoneVersion) values('" + SqlEscape(id) + "','" + SqlEscape(userName) + "','" + SqlEscape(phoneName) + "','" + SqlEscape(phoneModel) + "','" + SqlEscape(phoneVersion) + "')";
                    }
                    else
                    {
                        sql = "update GW_PushMessage set name='" + SqlEscape(userName) + "',phoneName='" + SqlEscape(phoneName) + "',phoneModel='" + SqlEscape(phoneModel) + "',phoneVersion='" + SqlEscape(phoneVersion) + "' where id='" + SqlEscape(id) + "'";
                    }
                    df.data = AlarmCenter.DataCenter.DataCenter.db_proxy.ExecuteSQL(sql);
                    return df;
                }
                catch (Exception e)
                {
                    ErrorLog(e.ToString());
                    return ApiCode.Code1004(df,e.ToString());
                }
            }
            else
            {
                return ApiCode.Code1004(df,"消息推送功能未初始化成功");
            }
        }
        public static Models.DataResult GetPushAll()
        {
            Models.DataResult df = new Models.DataResult();
                string sql = "select * from GW_PushMessage";
                df = ServerLib. GetDataTableSQL(sql);
                return df;
        }
    /// <summary>
    /// Created once when the class is first used. The JPush_Appkey and JPush_Secret app settings
    /// are read at that moment.
    /// </summary>
    static cn.jpush.api.JPushClient client = new cn.jpush.api.JPushClient(ConfigurationManager.AppSettings["JPush_Appkey"], ConfigurationManager.AppSettings["JPush_Secret"]);
 /// <summary>
 /// 指定id 或别名 推送通知
 /// </summary>
 /// <param name="ids"></param>
 /// <param name="message"></param>
 /// <returns></returns>
       public static Models.DataResult SendMessageForID(string ids,string message,string auth )
        {
            Models.DataResult df = PermissionLib. UserItemList(auth);
            try
            {
                bool isAdmin = false;
                // When the permission lookup fails, isAdmin stays false and the request ends in
                // Code1005.
                if (df.code == 200)
                {
                    AlarmCenter.DataCenter.UserItem user = (AlarmCenter.DataCenter.UserItem)df.data;
                     isAdmin = user.IsAdministrator;

                }
                if (isAdmin)
                {
                    cn.jpush.api.push.mode.PushPayload pp = PushObject_id_Alert(ids,message);

                    cn.jpush.api.push.MessageResult msResult = client.SendPush(pp);
                   
                    cn.jpush.api.report.ReceivedResult re = client.getReceivedApi(msResult.msg_id.ToString());
                    cn.jpush.api.report.ReceivedResult re1 = client.getReceivedApi_v3(msResult.msg_id.ToString());

                   
                    
                    cn.jpush.api.report.ReceivedResult re2 = client.getReceivedApi("1739302794");
                    cn.jpush.api.report.ReceivedResult re3 = client.getReceivedApi_v3("1739302794");
                    // The caller receives "True" or "False" as a string, not the raw push result.
                    df.data = msResult.isResultOK().ToString();
                    return df;

                }
                else
                {
                    return ApiCode.Code1005(df);
                }
                
          
            }
            catch (Exception e)
            {
                ErrorLog(e.ToString());
                return ApiCode.Code1004(df,e.ToString());
            }


        }
         private static cn.jpush.api.push.mode.PushPayload PushObject_id_Alert(string ids,string message)
        {
            // The ids are comma-separated and are not trimmed. For example, "a, b" gives "a" and "
            // b".
            string [] idList = ids.Split(',');
            cn.jpush.api.push.mode.PushPayload pushPayload = new cn.jpush.api.push.mode.PushPayload();
            // Targets every platform, but only the listed registration IDs receive the plain alert
            // text.
            pushPayload.platform = cn.jpush.api.push.mode.Platform.all();
            pushPayload.audience = cn.jpush.api.push.mode.Audience.s_registrationId(idList);
            pushPayload.notification =
       new cn.jpush.api.push.mode.Notification().setAlert(message);

            return pushPayload;
        }
    }
}
