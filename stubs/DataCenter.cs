// Stand-in for the AlarmCenter host (AlarmCenter.DataCenter), the server that watches and commands
// the devices. It keeps everything in one SQLite file, created from schema.sql on first use, in the
// folder that the AlarmCenterPath setting names. Only the members that the back end calls are here.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace AlarmCenter.DataCenter
{
    public static class DataCenter
    {
        public static DbProxy db_proxy = new DbProxy();
        public static HostProxy proxy = new HostProxy();

        internal const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        internal static string RootPath
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["AlarmCenterPath"])); }
        }

        internal static SqliteConnection Open()
        {
            string file = Path.Combine(RootPath, "AlarmCenter.db");
            bool create = !File.Exists(file);
            SqliteConnection conn = new SqliteConnection("Data Source=" + file + ";Version=3");
            conn.Open();
            if (create)
            {
                Command(conn, File.ReadAllText(Path.Combine(RootPath, "schema.sql"))).ExecuteNonQuery();
            }
            return conn;
        }

        internal static SqliteCommand Command(SqliteConnection conn, string sql, params object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd;
        }

        internal static DataTable Query(string sql, params object[] values)
        {
            using (SqliteConnection conn = Open())
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(conn, sql, values)))
            {
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        internal static int Execute(string sql, params object[] values)
        {
            using (SqliteConnection conn = Open())
            {
                return Command(conn, sql, values).ExecuteNonQuery();
            }
        }

        public class mySeriesPoint
        {
            public double datetime;
            public double value;
            public int mySeriesPointType;
        }

        /// <summary>
        /// History of one measured point between two times, from the ycyx_history table.
        /// </summary>
        public static List<mySeriesPoint> LoadHistoryCurveData(DateTime begin, DateTime end, int type, int equip_no, int yc_no)
        {
            List<mySeriesPoint> points = new List<mySeriesPoint>();
            DataTable dt = Query("select time,value from ycyx_history where ycyx_type='C' and equip_no=@p0 and ycyx_no=@p1 and time>=@p2 and time<=@p3 order by time",
                equip_no, yc_no, begin.ToString(TimeFormat), end.ToString(TimeFormat));
            foreach (DataRow row in dt.Rows)
            {
                mySeriesPoint point = new mySeriesPoint();
                point.datetime = Convert.ToDateTime(row["time"]).ToOADate();
                point.value = Convert.ToDouble(row["value"]);
                points.Add(point);
            }
            return points;
        }
    }

    public class DbProxy
    {
        /// <summary>
        /// The rows of a query, or null when the SQL fails.
        /// </summary>
        public DataTable GetDataTableFromSQL(string sql)
        {
            try
            {
                return DataCenter.Query(sql);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int ExecuteSQL(string sql)
        {
            return DataCenter.Execute(sql);
        }

        public byte[] ReadAllBytesFromFile(string path)
        {
            return File.ReadAllBytes(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    public class HostProxy
    {
        public string GetApplicationRootPath()
        {
            return DataCenter.RootPath;
        }

        private static void RecordSet(int equip_no, string what, string user)
        {
            DataCenter.Execute("insert into SetEvt(equip_no,event,operator,time) values(@p0,@p1,@p2,@p3)",
                equip_no, what, user, DateTime.Now.ToString(DataCenter.TimeFormat));
        }

        private static string SetName(int equip_no, int set_no)
        {
            DataTable dt = DataCenter.Query("select set_nm from SetParm where equip_no=@p0 and set_no=@p1", equip_no, set_no);
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : "set " + set_no;
        }

        public void SetParm(int equip_no, string main_instruction, string minor_instruction, string value, string user)
        {
            RecordSet(equip_no, main_instruction + " " + minor_instruction + " " + value, user);
        }

        public void SetParm_1(int equip_no, string main_instruction, string minor_instruction, string value, string user, bool wait)
        {
            RecordSet(equip_no, main_instruction + " " + minor_instruction + " " + value, user);
        }

        public void SetParm1(int equip_no, int set_no, string user)
        {
            RecordSet(equip_no, SetName(equip_no, set_no), user);
        }

        public void SetParm1_1(int equip_no, int set_no, string value, string user, bool wait)
        {
            RecordSet(equip_no, SetName(equip_no, set_no) + " " + value, user);
        }

        public void SetParm2(int equip_no, string main_instruction, string minor_instruction, string value, string type, string user)
        {
            RecordSet(equip_no, main_instruction + " " + minor_instruction + " " + value + " " + type, user);
        }

        public void ConfirmedRealTimeEventItem(AlarmCenterWcfServiceLibrary.WcfRealTimeEventItem item)
        {
            DataCenter.Execute("update YcYxEvt set confirmed=1,proc_advice=@p0,confirm_user=@p1,confirm_time=@p2 where equip_no=@p3 and event=@p4 and time=@p5",
                item.Proc_advice_Msg, item.User_Confirmed, item.Dt_Confirmed.ToString(DataCenter.TimeFormat), item.Equipno, item.EventMsg, item.Time.ToString(DataCenter.TimeFormat));
        }

        public void SendSMS(string tel, string text)
        {
            File.AppendAllText(Path.Combine(DataCenter.RootPath, "SMS.txt"), DateTime.Now.ToString(DataCenter.TimeFormat) + " " + tel + " " + text + Environment.NewLine);
        }

        public bool AddWeihuRecord4ZC(string zcid, string user, string record, List<byte[]> files)
        {
            DataCenter.Execute("insert into WeihuRecord(zcid,user,record,time) values(@p0,@p1,@p2,@p3)", zcid, user, record, DateTime.Now.ToString(DataCenter.TimeFormat));
            foreach (byte[] file in files)
            {
                DataCenter.Execute("insert into WeihuFile(zcid,data) values(@p0,@p1)", zcid, file);
            }
            return true;
        }

        public bool RemoveWeihuRecord4ZC(long zcid)
        {
            DataCenter.Execute("delete from WeihuFile where zcid=@p0", zcid.ToString());
            return DataCenter.Execute("delete from WeihuRecord where zcid=@p0", zcid.ToString()) > 0;
        }

        public void SendImageToSvr(string zcid, byte[] data)
        {
            DataCenter.Execute("insert or replace into ZCImage(zcid,data) values(@p0,@p1)", zcid, data);
        }

        public byte[] GetImageFromSvr(string zcid)
        {
            DataTable dt = DataCenter.Query("select data from ZCImage where zcid=@p0", zcid);
            return dt.Rows.Count > 0 ? (byte[])dt.Rows[0][0] : null;
        }
    }

    public static class Proxy_DataCenter
    {
        /// <summary>
        /// Equipment with its measured (ycp) and status (yxp) points, each with its newest history value.
        /// </summary>
        public static Dictionary<int, myEquipItem> EqpItemDict
        {
            get
            {
                Dictionary<int, myEquipItem> dict = new Dictionary<int, myEquipItem>();
                foreach (DataRow row in DataCenter.Query("select equip_no,equip_nm from Equip order by equip_no").Rows)
                {
                    myEquipItem item = new myEquipItem();
                    item.EquipItem.m_iEquipNo = Convert.ToInt32(row["equip_no"]);
                    item.EquipItem.m_EquipNm = row["equip_nm"].ToString();
                    dict[item.EquipItem.m_iEquipNo] = item;
                }
                string newest = "(select value from ycyx_history h where h.equip_no=p.equip_no and h.ycyx_no=p.{0} and h.ycyx_type='{1}' order by time desc limit 1)";
                foreach (DataRow row in DataCenter.Query("select equip_no,yc_no,yc_nm," + string.Format(newest, "yc_no", "C") + " as value from ycp p").Rows)
                {
                    myEquipItem item;
                    if (dict.TryGetValue(Convert.ToInt32(row["equip_no"]), out item))
                    {
                        myProxy_YCItem yc = new myProxy_YCItem();
                        yc.m_iYCNo = Convert.ToInt32(row["yc_no"]);
                        yc.m_YCNm = row["yc_nm"].ToString();
                        yc.m_YCValue = row["value"] == DBNull.Value ? (double?)null : Convert.ToDouble(row["value"]);
                        item.YCItemDict[yc.m_iYCNo] = yc;
                    }
                }
                foreach (DataRow row in DataCenter.Query("select equip_no,yx_no,yx_nm," + string.Format(newest, "yx_no", "X") + " as value from yxp p").Rows)
                {
                    myEquipItem item;
                    if (dict.TryGetValue(Convert.ToInt32(row["equip_no"]), out item))
                    {
                        myProxy_YXItem yx = new myProxy_YXItem();
                        yx.m_iYXNo = Convert.ToInt32(row["yx_no"]);
                        yx.m_YXNm = row["yx_nm"].ToString();
                        yx.m_YXState = row["value"] == DBNull.Value ? (double?)null : Convert.ToDouble(row["value"]);
                        item.YXItemDict[yx.m_iYXNo] = yx;
                    }
                }
                return dict;
            }
        }

        /// <summary>
        /// The alarms of YcYxEvt that are not confirmed yet.
        /// </summary>
        public static List<myRealTimeEventItem> RealTimeEventList
        {
            get
            {
                List<myRealTimeEventItem> list = new List<myRealTimeEventItem>();
                foreach (DataRow row in DataCenter.Query("select equip_no,ycyx_no,ycyx_type,event,time,level from YcYxEvt where confirmed=0 order by time").Rows)
                {
                    myRealTimeEventItem item = new myRealTimeEventItem();
                    item.Equipno = Convert.ToInt32(row["equip_no"]);
                    item.Ycyxno = Convert.ToInt32(row["ycyx_no"]);
                    item.Type = row["ycyx_type"].ToString();
                    item.EventMsg = row["event"].ToString();
                    item.Time = Convert.ToDateTime(row["time"]);
                    item.Level = Convert.ToInt32(row["level"]);
                    list.Add(item);
                }
                return list;
            }
        }
    }

    public static class WebUserDictionary
    {
        private static Dictionary<string, UserItem> users = new Dictionary<string, UserItem>();

        /// <summary>
        /// Loads a user and its rights from the Administrator table; an unknown user is not added.
        /// </summary>
        public static void AddUser(string name)
        {
            DataTable dt = DataCenter.Query("select * from Administrator where Administrator=@p0", name);
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow row = dt.Rows[0];
            UserItem user = new UserItem();
            user.UserName = name;
            user.UserPWD = row["UserPWD"].ToString();
            user.IsAdministrator = Convert.ToInt32(row["IsAdministrator"]) != 0;
            RoleItem role = new RoleItem();
            role.Browse_Equip_List = Numbers(row["Browse_Equip_List"]);
            role.Browse_SpecialEquip_List = Items(row["Browse_SpecialEquip_List"]);
            role.Control_Equip_List = Numbers(row["Control_Equip_List"]);
            role.Control_SetItem_List = Items(row["Control_SetItem_List"]);
            role.AddinModule_List = Numbers(row["AddinModule_List"]);
            role.Browse_Pages_List = Numbers(row["Browse_Pages_List"]);
            user.Role_List.Add(role);
            lock (users)
            {
                users[name] = user;
            }
        }

        public static void RemoveUser(string name)
        {
            lock (users)
            {
                users.Remove(name);
            }
        }

        public static UserItem GetWebUser(string name)
        {
            lock (users)
            {
                UserItem user;
                return users.TryGetValue(name, out user) ? user : null;
            }
        }

        private static List<string> Items(object value)
        {
            return new List<string>(value.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static List<int> Numbers(object value)
        {
            return Items(value).ConvertAll(s => int.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public class UserItem
    {
        public string UserName;
        public string UserPWD;
        public bool IsAdministrator;
        public List<RoleItem> Role_List = new List<RoleItem>();
    }

    public class RoleItem
    {
        public List<int> Browse_Equip_List;
        public List<string> Browse_SpecialEquip_List;
        public List<int> Control_Equip_List;
        public List<string> Control_SetItem_List;
        public List<int> AddinModule_List;
        public List<int> Browse_Pages_List;
    }

    public class myEquipItem
    {
        public myProxy_EquipItem EquipItem = new myProxy_EquipItem();
        public Dictionary<int, myProxy_YCItem> YCItemDict = new Dictionary<int, myProxy_YCItem>();
        public Dictionary<int, myProxy_YXItem> YXItemDict = new Dictionary<int, myProxy_YXItem>();
    }

    public class myProxy_EquipItem
    {
        public int m_iEquipNo;
        public string m_EquipNm;
    }

    public class myProxy_YCItem
    {
        public int m_iYCNo;
        public string m_YCNm;
        public double? m_YCValue;
    }

    public class myProxy_YXItem
    {
        public int m_iYXNo;
        public string m_YXNm;
        public double? m_YXState;
    }

    public class myRealTimeEventItem
    {
        public int Equipno;
        public int Ycyxno;
        public string Type;
        public string EventMsg;
        public DateTime Time;
        public int Level;
        public bool bConfirmed;
        public string Proc_advice_Msg;
        public DateTime Dt_Confirmed;
        public string User_Confirmed;
        public string Wavefile;
        public string Related_pic;
        public string related_video;
        public string PlanNo;
    }
}
