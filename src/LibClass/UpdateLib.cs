/*
 * Compares this assembly's version with one published by an update server over HTTP. CheckUpdate
 * reads the UpdateAddress setting, or a built-in address when the setting is empty or missing, and
 * sends a GET to its version endpoint. It then unwraps the server's nested HttpStatus/HttpData and
 * code/data envelope. It sets data to "1" when the server's version is newer and to "0" otherwise.
 * Any failure is logged and returned as code 1004. OnlineUpdate builds a download path from the
 * same setting plus the requested version.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace NorreLia.Net.LibClass
{
    public class UpdateLib : Libs
    {
        public static DataResult CheckUpdate()
        {
            DataResult dataResult = new DataResult();
            try
            {
                Version serverVersion = null;
                Version localVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string updateAddr = System.Configuration.ConfigurationManager.AppSettings["UpdateAddress"];
                if(updateAddr==""||updateAddr==null)
                {
                    updateAddr = "http://update.example:8095/api/Server/version/";
                }
                else
                {
                    // A configured address must end with a slash, because "api/Server/version" is
                    // appended with no separator.
                    updateAddr = updateAddr + "api/Server/version";
                }
                HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(updateAddr);
                httpRequest.Method = "GET";
                // GetResponse throws WebException for network failures and non-success statuses,
                // and those reach the catch as a 1004 reply.
                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                Stream responseStream = httpResponse.GetResponseStream();
                using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    string result = reader.ReadToEnd();
                    // DeserializeObject turns JSON objects into Dictionary<string, object> and
                    // small whole numbers into int, which is why HttpStatus and code can be
                    // unboxed as int.
                    JavaScriptSerializer json = new JavaScriptSerializer();
                    //直接转Dictionary对象
                    Dictionary<string,object> rootResultModel = (Dictionary<string, object>)json.DeserializeObject(result);
                    // If either status is not 200, data stays null while the code remains 200.
                    if ((int)rootResultModel["HttpStatus"] == 200)
                    {
                        Dictionary<string, object> rootHttpData = rootResultModel["HttpData"] as Dictionary<string, object>;
                        if((int)rootHttpData["code"]==200)
                        {
                            serverVersion = new Version(rootHttpData["data"].ToString());
                            if (serverVersion > localVersion)
                            {
                                dataResult.data = "1";
                            }
                            else
                            {
                                dataResult.data = "0";
                            }
                        }
                    }
                }
                
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }

        public static DataResult OnlineUpdate(string version)
        {
            DataResult dataResult = new DataResult();
            try
            {
                string updateAddr = System.Configuration.ConfigurationManager.AppSettings["UpdateAddress"];
                if (updateAddr == "" || updateAddr == null)
                {
                    updateAddr = "http://update.example:8095/down/" + version + "/";
                }
                else
                {
                    updateAddr = updateAddr + "down/"+version+"/";
                }
                DirectoryInfo updDI = new DirectoryInfo(updateAddr);
                List<Object> delFileList = new List<object>();
                foreach (FileInfo fi in updDI.GetFiles())
                {
                    string tmpfName = fi.Name.ToLower();
                    if (tmpfName.EndsWith(".dll"))
                    {
                        delFileList.Add(fi);
                    }
                }
                WebClient wc = new WebClient();
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }
    }
}
