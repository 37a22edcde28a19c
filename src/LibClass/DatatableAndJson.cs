/*
 * Extension methods that convert between a DataTable and a JSON array of row objects using
 * JavaScriptSerializer. The length limit is raised to Int32.MaxValue, so large tables do not hit
 * the serializer's default cap. ToJson writes every cell as a string. A table sent through ToJson
 * and then ToDataTable therefore comes back with string columns, and the original column types are
 * lost.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace NorreLia.Net.LibClass
{
    public static class DatatableAndJson
    {

        /// <summary> 
        /// 序列化 
        /// DataTable转换Json 
        /// </summary> 
        /// <param name="dt">DataTable</param> 
        /// <returns>json</returns> 
        public static string ToJson(this DataTable dt)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            jsSerializer.MaxJsonLength = Int32.MaxValue;
            ArrayList arrayList = new ArrayList();
            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();  
                foreach (DataColumn dataColumn in dt.Columns)
                {
                    // DBNull.Value.ToString() is "", so null cells become empty strings. Numbers
                    // are written through their current-culture ToString().
                    dictionary.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName].ToString());
                }
                arrayList.Add(dictionary); //ArrayList集合中添加键值
            }
            return jsSerializer.Serialize(arrayList);  //返回一个json字符串
        }

        public static DataTable ToDataTable(this string json)
        {
            DataTable dataTable = new DataTable();  //实例化
            DataTable result;
            try
            {
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                jsSerializer.MaxJsonLength = Int32.MaxValue;
                // Deserialize<ArrayList> requires a top-level JSON array. Each element must be an
                // object, because the foreach below casts it to a Dictionary and throws otherwise.
                ArrayList arrayList = jsSerializer.Deserialize<ArrayList>(json);
                if (arrayList.Count > 0)
                {
                    foreach (Dictionary<string, object> dictionary in arrayList)
                    {
                       
                        // The first object with no keys ends the conversion and returns only the
                        // rows added before it.
                        if (dictionary.Keys.Count<string>() == 0)
                        {
                            result = dataTable;
                            return result;
                        }
                        // Columns and their types come from the first object only, and a null
                        // value there gives an object column. Later objects must use the same
                        // keys, with values that convert to those types. For example,
                        // [{"a":1},{"a":"x"}] makes an Int32 column, and adding "x" then throws.
                        if (dataTable.Columns.Count == 0)
                        {
                            foreach (string current in dictionary.Keys)
                            {
                                dataTable.Columns.Add(current, dictionary[current] == null ? typeof(object) : dictionary[current].GetType());
                            }
                        }
                        DataRow dataRow = dataTable.NewRow();
                        foreach (string current in dictionary.Keys)
                        {
                            dataRow[current] = dictionary[current] ?? DBNull.Value;
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch
            {
                throw;
            }
            result = dataTable;
            return result;
        }
    }
}
