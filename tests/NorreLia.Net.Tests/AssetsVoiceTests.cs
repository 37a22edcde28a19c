/*
 * Exercises the Assets and Voice actions and checks their results directly in the host database.
 * The upload test makes a multipart request current through Api.Enter, because add_record reads
 * HttpContext.Current, and clears it again afterwards. The other tests post JSON. The voice tests
 * send no token.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class AssetsVoiceTests
    {
        /// <summary>
        /// A multipart POST with the fields zcid and record and one file "abc".
        /// </summary>
        private class Multipart : SimpleWorkerRequest
        {
            /// <summary>
            /// The boundary "b" must match the one in the Content-Type header below. The last
            /// part's content, the three bytes "abc", is what the test later expects in WeihuFile.
            /// </summary>
            private readonly byte[] body = Encoding.UTF8.GetBytes("--b\r\nContent-Disposition: form-data; name=\"zcid\"\r\n\r\n5\r\n"
                + "--b\r\nContent-Disposition: form-data; name=\"record\"\r\n\r\npump seal\r\n"
                + "--b\r\nContent-Disposition: form-data; name=\"f\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nabc\r\n--b--\r\n");

            public Multipart() : base("/", AppDomain.CurrentDomain.BaseDirectory, "api/Assets/add_record", "", new StringWriter())
            {
            }

            /// <summary>
            /// Maps a virtual path onto the base directory with its leading slashes removed, so
            /// "/x/y" becomes BaseDirectory plus "x/y".
            /// </summary>
            public override string MapPath(string virtualPath)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, virtualPath.TrimStart('/'));
            }

            public override string GetHttpVerbName()
            {
                return "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType)
                {
                    return "multipart/form-data; boundary=b";
                }
                // The Content-Length is the byte count of body, not a character count.
                return index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }
        }

        [Fact]
        public void AddRecordStoresTheRecordAndItsFiles()
        {
            // The token is fetched before the custom context is entered, because Token itself
            // posts to getkey through the pipeline.
            string token = Api.Token("tom");
            Api.Enter(() => new HttpContext(new Multipart()));
            // The body is null because the action takes its fields and file from the multipart
            // context set up above.
            JToken answer = Api.Call(HttpMethod.Post, "Assets/add_record", null, token);
            // The context is cleared before any assertion, so a failure cannot leave it set for
            // later tests.
            HttpContext.Current = null;
            Assert.True((bool)answer["data"]);
            Assert.Equal("pump seal", Api.Value("select record from WeihuRecord where zcid='5'"));
            Assert.Equal(Encoding.UTF8.GetBytes("abc"), Api.Value("select data from WeihuFile where zcid='5'"));
        }

        [Fact]
        public void RemoveRecordDeletesTheRecords()
        {
            // The row is seeded directly, so the removal has something to delete.
            Api.Sql("insert into WeihuRecord(zcid,record) values('7','old')");
            Assert.True((bool)Api.Post("Assets/remove_record", new { zcid = "7" }, "tom")["data"]);
            Assert.Empty(Api.Rows("select * from WeihuRecord where zcid='7'"));
        }

        [Fact]
        public void SetupZcimgStoresTheImage()
        {
            // "AQID" is the Base64 form of the bytes 1, 2, 3 that are read back.
            Assert.True((bool)Api.Post("Assets/setup_zcimg", new { zcid = "z1", bs = "AQID" }, "tom")["data"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, Api.Value("select data from ZCImage where zcid='z1'"));
        }

        [Fact]
        public void GetZcimgGivesTheStoredImageAsBase64()
        {
            // "insert or replace" lets the test rerun on the shared database. X'0A0B' is a
            // two-byte blob whose Base64 form is "Cgs=".
            Api.Sql("insert or replace into ZCImage values('z2', X'0A0B')");
            Assert.Equal("Cgs=", (string)Api.Post("Assets/get_zcimg", new { zcid = "z2" }, "tom")["data"]);
        }

        [Fact]
        public void VoiceStringRunsTheSetItemItNames()
        {
            // The text only has to contain the set item name "Stop fan" (equipment 2, set 1). 201
            // means the command was accepted, and the newest SetEvt row by operator 'voice' holds
            // that name.
            Assert.Equal(201, (int)Api.Post("Voice/voice_string", new { data_string = "please Stop fan now" })["code"]);
            Assert.Equal("Stop fan", Api.Value("select event from SetEvt where operator='voice' and equip_no=2 order by rowid desc"));
        }

        [Fact]
        public void VoiceByteRunsTheSetItemItNames()
        {
            Assert.Equal(201, (int)Api.Post("Voice/voice_byte", new { data_byte = Convert.ToBase64String(Encoding.UTF8.GetBytes("Open door")) })["code"]);
            Assert.Equal("Open door", Api.Value("select event from SetEvt where operator='voice' and equip_no=3 order by rowid desc"));
        }
    }
}
