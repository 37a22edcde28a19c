using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using AlarmCenter.DataCenter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// All tests share one host database file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreLia.Net.Tests
{
    /// <summary>
    /// The program's Web API pipeline in memory over a fresh host database holding three pieces of
    /// equipment, the administrator "admin" and the user "tom" (password: name + "123"), who may browse
    /// equipment 1 and 2 and point 3.1, control equipment 1 and set item 1.1, and use add-in module 1, and "ann",
    /// who may browse point 3.1 alone.
    /// </summary>
    public static class Api
    {
        public static readonly string Root;
        private static readonly HttpClient client;
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        static Api()
        {
            // Once System.Web is in use, Mono reads appSettings from the web configuration: make this
            // domain a hosted application rooted here, as the web host does, so it reads Web.config.
            // This must come before System.Web is first used (hence Enter's factory).
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            Root = DataCenter.proxy.GetApplicationRootPath();
            File.Delete(Path.Combine(Root, "AlarmCenter.db"));
            File.Delete(Path.Combine(Root, "SMS.txt"));
            Sql("insert into Equip(equip_no,equip_nm,related_video) values(1,'Pump','cam1'),(2,'Fan','cam2'),(3,'Door','cam3');"
                + "insert into ycp(equip_no,yc_no,yc_nm,unit) values(1,1,'Temp','C'),(2,1,'Speed','rpm'),(3,1,'Angle','deg');"
                + "insert into yxp(equip_no,yx_no,yx_nm) values(1,1,'Run'),(2,1,'Alarm'),(3,1,'Open');"
                + "insert into SetParm(equip_no,set_no,set_nm) values(1,1,'Start pump'),(2,1,'Stop fan'),(3,1,'Open door');"
                + "insert into ycyx_history values(1,'C',1,'2024-05-01 10:00:00',20),(1,'C',1,'2024-05-01 11:00:00',21.5),"
                + "(1,'C',1,'2024-05-01 13:00:00',23),(1,'X',1,'2024-05-01 11:00:00',1);"
                + "insert into Administrator values('admin','admin123',1,'13800000001','','','','','',''),"
                + "('tom','tom123',0,'13800000002','1,2','3.1','1','1.1','1',''),('ann','ann123',0,'13800000003','','3.1','','','','')");
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            client = new HttpClient(new HttpServer(config));
        }

        /// <summary>
        /// Makes the context that the factory builds current, for the actions that read HttpContext.Current.
        /// </summary>
        public static HttpContext Enter(Func<HttpContext> context)
        {
            HttpContext.Current = context();
            return HttpContext.Current;
        }

        public static int Sql(string sql)
        {
            return DataCenter.db_proxy.ExecuteSQL(sql);
        }

        public static DataRowCollection Rows(string sql)
        {
            return DataCenter.db_proxy.GetDataTableFromSQL(sql).Rows;
        }

        public static object Value(string sql)
        {
            return Rows(sql)[0][0];
        }

        /// <summary>
        /// The Authorization value "appkey-infokey" that getkey gives the user.
        /// </summary>
        public static string Token(string user)
        {
            if (!tokens.ContainsKey(user))
            {
                JToken keys = Post("Server/getkey", new { username = user, userpwd = user + "123" })["data"];
                tokens[user] = keys["appkey"] + "-" + keys["infokey"];
            }
            return tokens[user];
        }

        public static HttpResponseMessage Send(HttpMethod method, string action, object body, string token)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, "http://localhost/api/" + action);
            if (method == HttpMethod.Post)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body ?? new { }), Encoding.UTF8, "application/json");
            }
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", token);
            }
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// HttpData of the answer: code, message, data.
        /// </summary>
        public static JToken Call(HttpMethod method, string action, object body, string token)
        {
            return JObject.Parse(Send(method, action, body, token).Content.ReadAsStringAsync().Result)["HttpData"];
        }

        public static JToken Post(string action, object body = null, string user = null)
        {
            return Call(HttpMethod.Post, action, body, user == null ? null : Token(user));
        }

        public static JToken Get(string action, string user = null)
        {
            return Call(HttpMethod.Get, action, null, user == null ? null : Token(user));
        }

        /// <summary>
        /// The values of one field in every row of a list answer.
        /// </summary>
        public static string[] Column(JToken answer, string field)
        {
            List<string> values = new List<string>();
            foreach (JToken row in answer["data"])
            {
                values.Add((string)row[field]);
            }
            return values.ToArray();
        }

        public static string Now(double hours)
        {
            return DateTime.Now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
