/*
 * Receives voice callbacks as JSON posts and forwards the payload text to VoiceLib.VoiceControl,
 * tagged "byte" or "string" so that one library call knows which form arrived. Unlike the video
 * controller, it reads no token.
 */
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace NorreLia.Net.Controllers
{
    public class VoiceController : ApiController
    {
        /// <summary>
        /// byte语音回调
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object voice_byte(JObject obj)
        {
            DataResult result = new DataResult();

            dynamic data = obj;
            // If the JSON has no data_byte property, the dynamic lookup gives null, and the empty
            // check below rejects it with code 1003.
            string data_byte = data.data_byte;

            if (string.IsNullOrEmpty(data_byte))
            {
                return ApiCode.Code1003(result);
            }

            result = VoiceLib.VoiceControl(data_byte,"byte");
            return result;
        }

        /// <summary>
        /// String语音回调
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object voice_string(JObject obj)
        {
            DataResult result = new DataResult();

            dynamic data = obj;
            string data_string = data.data_string;

            if (string.IsNullOrEmpty(data_string))
            {
                return ApiCode.Code1003(result);
            }

            // Same path as voice_byte; only the field read and the "string" tag differ.
            result = VoiceLib.VoiceControl(data_string,"string");
            return result;
        }
    }
}
