/*
 * Returns video settings from the Equip table, limited by the caller's rights from
 * PermissionLib.UserPermission. On code 200 its data is either the text "true", meaning every
 * device, or a permission string whose device numbers restrict the query. Any other code is
 * returned untouched, and exceptions are logged and answered with 1004.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Linq;

namespace NorreLia.Net.LibClass
{
    public class VideoLib : Libs
    {
        /// <summary>
        /// 获取用户可浏览设备的视频配置
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult VideoConfigs(string auth)
        {
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    string sql = "select equip_no,equip_nm,related_video from Equip";
                    if ((string)result.data != "true")
                    {
                        // Only the device part before ';' is used, and only its integer entries:
                        // "1,4;4.2" gives "where equip_no in (1,4)".
                        sql += " where " + Libs.meth.ConditionEquipNo(string.Join(",", Libs.meth.EquipList((string)result.data)));
                    }
                    result.data = DataCenter.db_proxy.GetDataTableFromSQL(sql + " order by equip_no asc");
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
        /// 根据设备号获取视频通道配置
        /// </summary>
        /// <param name="equip_no"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        public static DataResult VideoInfor(string equip_no, string auth)
        {
            DataResult result = PermissionLib.UserPermission(auth);
            try
            {
                if (result.code == 200)
                {
                    // A non-numeric equip_no throws here and ends in 1004, so only an integer
                    // reaches the SQL. A device missing from the permission list gives 1005.
                    int eq_index = int.Parse(equip_no);
                    if ((string)result.data != "true" && !Libs.meth.EquipList((string)result.data).Contains(eq_index.ToString()))
                    {
                        return ApiCode.Code1005(result);
                    }
                    result.data = DataCenter.db_proxy.GetDataTableFromSQL("select equip_no,equip_nm,related_video from Equip where equip_no=" + eq_index);
                }
                return result;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }
    }
}
