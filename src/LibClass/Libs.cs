namespace NorreLia.Net.LibClass
{
    public class Libs
    {
     public static Methods meth = new Methods();
         /// <summary>
        /// 异常日志
        /// </summary>
        /// <param name="error"></param>
        /// <param name="path"></param>
        /// <returns></returns>
         public static void ErrorLog(string error,string path = "") {
             meth.ErrorLog(error,path);
         }
    }
}
