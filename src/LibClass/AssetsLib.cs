/*
 * Wraps DataCenter.proxy calls for asset maintenance records and asset images. Each method builds
 * a fresh DataResult, which starts with code 200, and puts the proxy's result in data. On any
 * exception it logs the text through ErrorLog and returns code 1004 with that text as the message.
 * Images travel through the API as base64 strings and are converted to and from byte arrays here.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Collections.Generic;

namespace NorreLia.Net.LibClass
{
    public class AssetsLib : Libs
    {
        #region  VC1260：资产台账管理

        public static DataResult AddWeihuRecord4ZC(string zcid, string record, List<byte[]> fileList)
        {
            DataResult dataResult = new DataResult();
            try
            {
                bool result = DataCenter.proxy.AddWeihuRecord4ZC(zcid, dataResult.message, record, fileList);
                dataResult.data = result;
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }

        public static DataResult RemoveWeihuRecord4ZC(string zcid)
        {
            DataResult dataResult = new DataResult();
            try
            {
                // Int64.Parse throws for an id that is not numeric or is out of range, and the
                // catch turns that into a 1004 reply.
                long id = Int64.Parse(zcid);
                bool result = DataCenter.proxy.RemoveWeihuRecord4ZC(id);
                dataResult.data = result;
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }

        public static DataResult SendImageToSvr(string zcid, string bs)
        {
            DataResult dataResult = new DataResult();
            try
            {
                // Malformed base64 throws before the proxy is called, so nothing is sent to the
                // server and the reply is 1004.
                byte[] buffer = Convert.FromBase64String(bs);
                DataCenter.proxy.SendImageToSvr(zcid,buffer);
                dataResult.data = true;
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }

        public static DataResult GetImageFromSvr(string zcid)
        {
            DataResult dataResult = new DataResult();
            try
            {
                byte[] image = DataCenter.proxy.GetImageFromSvr(zcid);
                // A null image from the server becomes an empty string in data, which keeps it
                // distinct from a 1004 failure.
                if (image != null)
                {
                    dataResult.data = Convert.ToBase64String(image);
                }
                else
                {
                    dataResult.data = "";
                }
                return dataResult;
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dataResult, ex.ToString());
            }
        }
        #endregion
    }
}
