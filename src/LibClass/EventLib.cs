/*
 * Serves the web API's alarm-event features: reading the snapshot configuration table, listing and
 * counting live alarm events, confirming an event and querying event history. GetRealTimeEvent,
 * GetRealTimeEventCount and EventQueryHistory first run PermissionLib.UserPermission on the auth
 * token and only go on when its code is 200. That result's data string is either "true" for an
 * administrator or the user's viewable equipment and items, which meth.EquipListSp or
 * meth.EquipListUser turn into filters. Live events come from Proxy_DataCenter.RealTimeEventList
 * and history from SQL through db_proxy. Every catch block logs through Libs.ErrorLog and returns
 * ApiCode.Code1004 with the exception text.
 */
using AlarmCenter.DataCenter;
using AlarmCenterWcfServiceLibrary;
using System.Collections.Generic;
using System;
using System.Data;
using NorreLia.Net.Models;
using System.Linq;

namespace NorreLia.Net.LibClass
{
    public class EventLib:Libs
    {
        /// <summary>
        /// Used only by EventQueryHistory. It is a separate object from PermissionLib's lock, so
        /// both locks are held while a history query runs.
        /// </summary>
        private static Object _obj = new Object();//锁

        /// <summary>
        /// 获取报警数据库触发快照解释表
        /// </summary>
        /// <returns></returns>
        public static DataResult GetAlarmConfig()
        {
            DataResult Result = new DataResult();
            try
            {
                // Returns the whole GWSnapshotConfig table as a DataTable in data, with no
                // permission check and no filtering.
                string sql = "select * from GWSnapshotConfig";
                Result.data = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(sql);
                return Result;

            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(Result, ex.ToString());
            }
        }

        /// <summary>
        /// 获取报警事件
        /// </summary>
        /// <param name="event_Level_list"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult GetRealTimeEvent(string event_Level_list,string auth)
        {
            // The permission result is also the response object. A non-200 code from the auth
            // check is returned unchanged, and on success its data string is replaced by the
            // filtered event list.
            DataResult Result = PermissionLib.UserPermission(auth);

            try
            {
                if (Result.code == 200)
                {
                    // Levels are comma-separated integers such as "1,3". Each one is parsed with
                    // int.Parse for every kept event, so a non-numeric entry throws inside the
                    // loop and the whole call returns 1004.
                    string[] event_Level = event_Level_list.Split(',');//选择事件等级

                    string eqnolist = (string)Result.data;

                    // As the comparisons below use them, item[0] holds whole equipment numbers and
                    // item[1] holds "equipNo.ycyxNo" pairs. Either one may be null, which turns
                    // that filter off.
                    string[][] item = meth.EquipListSp(eqnolist);
                    string[] list_equip = item[0];
                    string[] list_spEquip = item[1];

                    // ToList copies the current entries into a new list, so the loop below walks
                    // this copy rather than the live collection.
                    List<myRealTimeEventItem> evs = AlarmCenter.DataCenter.Proxy_DataCenter.RealTimeEventList.ToList();
                    if (evs.Count == 0)
                    {
                        evs = AlarmCenter.DataCenter.Proxy_DataCenter.RealTimeEventList.ToList();
                    }
                    List<myRealTimeEventItem> events = new List<myRealTimeEventItem>();

                    foreach (myRealTimeEventItem evt in evs)
                    {
                        //除特定设备
                        bool otherEquip = true;
                        // An ordinary user keeps an event whose equipment number appears in
                        // list_equip. The loop keeps scanning after a match, but the flag stays
                        // false.
                        if(list_equip!=null)
                        {
                            foreach (string str in list_equip)
                            {
                                if (str == evt.Equipno.ToString())
                                {
                                    otherEquip = false;
                                }
                            }
                        }

                        //除特定项
                        bool otherItem = true;
                        if (list_spEquip != null)
                        {
                            for (int i = 0; i < list_spEquip.Length; i++)
                            {
                                // Example: the entry "5.12" admits the event with Equipno 5 and
                                // Ycyxno 12, even when equipment 5 is not in list_equip. An entry
                                // without a dot makes sp_item[1] throw, which ends in 1004.
                                string[] sp_item = list_spEquip[i].Split('.');
                                if (sp_item[0] == evt.Equipno.ToString() && sp_item[1] == evt.Ycyxno.ToString())
                                {
                                    otherItem = false;
                                }
                            }
                        }

                        // Administrators ("true") see every event, so both exclusion flags are
                        // cleared.
                        if (eqnolist == "true")
                        {
                            otherEquip = otherItem = false;
                        }

                        // An event is dropped only when it fails both the equipment test and the
                        // item test.
                        if (otherEquip && otherItem)
                        {
                            continue;
                        }

                        // An event that matches any requested level is added once. The break stops
                        // it being added twice when a level is listed twice.
                        for (int i = 0; i < event_Level.Length; i++)
                        {
                            if (evt.Level == int.Parse(event_Level[i]))
                            {
                                events.Add(evt);
                                break;
                            }
                        }
                    }
                    // Events keep the order of the live list; no sorting is applied.
                    Result.data = events;
                }
                return Result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(Result, ex.ToString());
            }
        }

        /// <summary>
        /// 获取报警事件数量
        /// </summary>
        /// <param name="event_Level_list"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult GetRealTimeEventCount(string event_Level_list, string auth)
        {
            DataResult Result = PermissionLib.UserPermission(auth);

            try
            {
                if (Result.code == 200)
                {
                    // Level groups are separated by '/' and the levels inside a group by ','. For
                    // example "1,2/3/4/5,6/7" gives five groups, and an event of level 5 adds to
                    // count4 only.
                    string[] event_Level = event_Level_list.Split('/');//选择事件等级

                    string eqnolist = (string)Result.data;
                    string[][] item = meth.EquipListSp(eqnolist);
                    string[] list_equip = item[0];
                    string[] list_spEquip = item[1];

                    //设备等级，需要搜索的等级组
                    string[][] level_all = new string[event_Level.Length][];
                    for (int i = 0; i < event_Level.Length; i++)
                    {
                        string[] levels = event_Level[i].Split(',');
                        level_all[i] = levels;
                    }

                    List<myRealTimeEventItem> evs = AlarmCenter.DataCenter.Proxy_DataCenter.RealTimeEventList.ToList();
                    if (evs.Count == 0)
                    {
                        evs = AlarmCenter.DataCenter.Proxy_DataCenter.RealTimeEventList.ToList();
                    }

                    int count1 = 0;
                    int count2 = 0;
                    int count3 = 0;
                    int count4 = 0;
                    int count5 = 0;
                    foreach (myRealTimeEventItem evt in evs)
                    {
                        //除特定设备
                        bool otherEquip = true;
                        if (list_equip != null)
                        {
                            foreach (string str in list_equip)
                            {
                                if (str == evt.Equipno.ToString())
                                {
                                    otherEquip = false;
                                }
                            }
                        }

                        //除特定项
                        bool otherItem = true;
                        if (list_spEquip != null)
                        {
                            for (int i = 0; i < list_spEquip.Length; i++)
                            {
                                string[] sp_item = list_spEquip[i].Split('.');
                                if (sp_item[0] == evt.Equipno.ToString() && sp_item[1] == evt.Ycyxno.ToString())
                                {
                                    otherItem = false;
                                }
                            }
                        }

                        if (eqnolist == "true")
                        {
                            otherEquip = otherItem = false;
                        }

                        if (otherEquip && otherItem)
                        {
                            continue;
                        }

                        // Exactly five groups are read by index. With fewer than five groups, the
                        // first event that passes the filter throws IndexOutOfRangeException and
                        // the call returns 1004; groups after the fifth are ignored. Levels are
                        // compared as strings, so "01" never matches level 1. An event whose level
                        // appears in several groups is counted in each of them.
                        for (int i = 0; i < level_all[0].Length; i++)
                        {
                            if (level_all[0][i] == evt.Level.ToString())
                            {
                                count1++;
                                break;
                            }
                        }
                        for (int i = 0; i < level_all[1].Length; i++)
                        {
                            if (level_all[1][i] == evt.Level.ToString())
                            {
                                count2++;
                                break;
                            }
                        }
                        for (int i = 0; i < level_all[2].Length; i++)
                        {
                            if (level_all[2][i] == evt.Level.ToString())
                            {
                                count3++;
                                break;
                            }
                        }
                        for (int i = 0; i < level_all[3].Length; i++)
                        {
                            if (level_all[3][i] == evt.Level.ToString())
                            {
                                count4++;
                                break;
                            }
                        }
                        for (int i = 0; i < level_all[4].Length; i++)
                        {
                            if (level_all[4][i] == evt.Level.ToString())
                            {
                                count5++;
                                break;
                            }
                        }
                    }
                    // The counts go back as one string such as "4,0,2,1,0", not as numbers.
                    Result.data = count1 + "," + count2 + "," + count3 + "," + count4 + "," + count5;
                }
                return Result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(Result, ex.ToString());
            }
        }

        /// <summary>
        /// 事件确认
        /// </summary>
        /// <param name="procMsg"></param>
        /// <param name="isMsg"></param>
        /// <param name="telStr"></param>
        /// <param name="procName"></param>
        /// <param name="procTime"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static DataResult EventConfirm(string procMsg, string isMsg, string telStr, string procName, string procTime, string userName)
        {
            // No permission check runs here, and userName is written into the confirmation exactly
            // as given.
            DataResult Result = new DataResult();

            try
            {
                List<myRealTimeEventItem> eventList = AlarmCenter.DataCenter.Proxy_DataCenter.RealTimeEventList.ToList();
                AlarmCenter.DataCenter.myRealTimeEventItem eventItem = null;
                foreach (AlarmCenter.DataCenter.myRealTimeEventItem item in eventList)
                {
                    // An event is identified by its message text plus its time formatted down to
                    // microseconds, so procTime must use exactly the yyyy-MM-dd HH:mm:ss.ffffff
                    // form. When several events match, the last one in the list wins because the
                    // loop has no break.
                    if (item.EventMsg.Equals(procName) && item.Time.ToString("yyyy-MM-dd HH:mm:ss.ffffff").Equals(procTime))
                    {
                        eventItem = item;
                    }
                }
                if (eventItem == null)
                {
                    return ApiCode.Code1004(Result, "事件不存在");
                }


                // These fields are set on the item taken from the live list before anything is
                // sent. The in-memory event therefore shows as confirmed even if the proxy call
                // below throws.
                eventItem.bConfirmed = true;
                eventItem.Proc_advice_Msg = procMsg;
                eventItem.Dt_Confirmed = DateTime.Now;
                eventItem.User_Confirmed = userName;

                // Every field is copied one by one into the WCF item. EventMsg takes procName,
                // which equals the matched event's message.
                WcfRealTimeEventItem wcfItem = new WcfRealTimeEventItem();
                wcfItem.bConfirmed = eventItem.bConfirmed;
                wcfItem.Dt_Confirmed = eventItem.Dt_Confirmed;
                wcfItem.Equipno = eventItem.Equipno;
                wcfItem.EventMsg = procName;
                wcfItem.Level = eventItem.Level;
                wcfItem.Proc_advice_Msg = eventItem.Proc_advice_Msg;
                wcfItem.Time = eventItem.Time;
                wcfItem.Type = eventItem.Type;
                wcfItem.User_Confirmed = eventItem.User_Confirmed;
                wcfItem.Wavefile = eventItem.Wavefile;
                wcfItem.Ycyxno = eventItem.Ycyxno;
                wcfItem.Related_pic = eventItem.Related_pic;
                wcfItem.m_related_video = eventItem.related_video;
                wcfItem.m_PlanNo = eventItem.PlanNo;

                // The confirmation is pushed to the data centre service before any SMS is sent.
                AlarmCenter.DataCenter.DataCenter.proxy.ConfirmedRealTimeEventItem(wcfItem);

                // This code runs after the confirmation has been pushed, so an exception from here
                // on is reported as 1004 even though the event stays confirmed.
                string[] tel_Item = telStr.Split(',');

                // Only the exact string "true" turns on sending. Each comma-separated number in
                // telStr then gets its own SMS with the same text.
                if (isMsg == "true")
                {
                    //发短信
                    foreach (string tel in tel_Item)
                    {
                        string sms_text = string.Format("事件：{0} 处理意见：{1} 发送人：{2}", eventItem.EventMsg, procMsg, eventItem.User_Confirmed);
                        AlarmCenter.DataCenter.DataCenter.proxy.SendSMS(tel, sms_text);
                    }
                }

                Result.data = true;
                return Result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(Result, ex.ToString());
            }
        }


        /// <summary>
        /// 查询历史数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="times"></param>
        /// <param name="equip_no_list"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult EventQueryHistory(string tableName, string times,string equip_no_list, string auth)
        {
            // The whole query, including the permission lookup, runs under this class's lock, so
            // history queries run one at a time. UserPermission takes PermissionLib's own lock
            // while this one is held.
            lock(_obj)
            {
                DataResult Result = PermissionLib.UserPermission(auth);

                try
                {
                    if (Result.code == 200)
                    {
                        // "true" marks an administrator. Any other value is the user's permission
                        // string, and an empty one means nothing can be viewed.
                        string eqnolist = (string)Result.data;
                        string sql = "";

                        //带时间区间查询
                        string timeConnect = meth.SQLTimeConnect(times);


                        if (tableName == "YcYxEvt")
                        {
                            // For non-administrators, the requested equipment list is narrowed by
                            // meth.EquipListUser against their permission string. A user with an
                            // empty permission string gets an empty request list.
                            if (eqnolist != "true")
                            {
                                if (eqnolist != "")
                                {
                                    equip_no_list = meth.EquipListUser(eqnolist, equip_no_list);
                                }
                                else
                                {
                                    equip_no_list = "";
                                }
                            }

                            // An empty condition leaves sql empty, so no query runs and the
                            // empty-sql branch below decides the result.
                            string equipCondition = meth.SQLEquipConnect(equip_no_list, tableName);

                            if (equipCondition != "")
                            {
                                sql = "select equip_nm,event,time from Equip,YcYxEvt where (Equip.equip_no = YcYxEvt.equip_no " + equipCondition + " and " + timeConnect + " order by time desc";
                            }
                        }
                        else if (tableName == "SetEvt")
                        {
                            if (eqnolist != "true")
                            {
                                if (eqnolist != "")
                                {
                                    equip_no_list = meth.EquipListUser(eqnolist, equip_no_list);
                                }
                                else
                                {
                                    equip_no_list = "";
                                }
                            }
                            string equipCondition = meth.SQLEquipConnect(equip_no_list, tableName);
                            if (equipCondition != "")
                            {
                                sql = "select equip_nm,event,operator,time from Equip,SetEvt where (Equip.equip_no = SetEvt.equip_no " + equipCondition + " and " + timeConnect + " order by time desc";
                            }
                        }
                        else if (tableName == "SysEvt")
                        {
                            // System events are not filtered by equipment, so only administrators
                            // may read them. Others fall through with an empty sql.
                            if (eqnolist == "true")
                            {
                                sql = "select event,time from SysEvt where " + timeConnect + " order by time desc";
                            }
                        }
                        else
                        {
                            // Any table name other than the three above is rejected before the
                            // database is touched.
                            Libs.ErrorLog("表名错误：" + tableName, "");
                            return ApiCode.Code1004(Result, "表名错误");
                        }


                        DataTable dt = new DataTable();

                        if (sql != "")
                        {
                            dt = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL(sql);

                            // 排序
                            DataView view = dt.DefaultView;
                            // The SQL orders newest first, but this DataView sort on time is
                            // ascending, so the returned table runs from oldest to newest.
                            view.Sort = "time";
                            dt = view.ToTable();

                            Result.data = dt;
                        }
                        else
                        {
                            // An empty sql means nothing was permitted. Ordinary users get
                            // Code1005, and administrators get an empty DataTable.
                            if (eqnolist != "true")
                            {
                                Result = ApiCode.Code1005(Result);
                            }
                            else
                            {
                                Result.data = dt;
                            }
                        }

                    }
                    return Result;
                }
                catch (Exception ex)
                {
                    Libs.ErrorLog(ex.ToString(),"");
                    return ApiCode.Code1004(Result, ex.ToString());
                }
            }


        }
    }
}
