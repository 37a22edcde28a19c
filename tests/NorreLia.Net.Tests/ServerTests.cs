/*
 * Covers the Server actions and the token check. A token is getkey's appkey and infokey joined by
 * "-", and Permis/get_user_item shows which user a token names. The verification code test
 * attaches an in-process session to a context made current through Api.Enter. The version_adapt
 * test listens at the configured update address and answers one request per call.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.SessionState;
using NorreLia.Net.LibClass;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class ServerTests
    {
        [Fact]
        public void GetkeyGivesKeysThatNameTheUser()
        {
            JToken answer = Api.Post("Server/getkey", new { username = "admin", userpwd = "admin123" });
            Assert.Equal(200, (int)answer["code"]);
            // The token is built by hand rather than through Api.Token, so that getkey's own
            // answer is what gets tested.
            string token = answer["data"]["appkey"] + "-" + answer["data"]["infokey"];
            Assert.Equal("admin", (string)Api.Call(HttpMethod.Post, "Permis/get_user_item", null, token)["data"]["UserName"]);
        }

        [Fact]
        public void GetkeyPcTakesTheCodeShownByVerificationCode()
        {
            HttpContext context = Api.Enter(() => new HttpContext(new HttpRequest("", "http://localhost/api/Server/getkey_pc", ""),
                new HttpResponse(new StringWriter())));
            // verification_code keeps its code in the session under "VerificationCode", so the
            // context needs a session, and the test reads the code from it below.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            object wrong = new { username = "tom", userpwd = "tom123", verificationCode = "0000" };
            // Before a code is asked for, a wrong code, and a code used once already are all refused.
            int none = (int)Api.Post("Server/getkey_pc", wrong)["code"];
            // This first code is then mistyped. The next request issues a new code, and that later
            // code is the one read from the session.
            Api.Get("Server/verification_code");
            int mistyped = (int)Api.Post("Server/getkey_pc", wrong)["code"];
            string svg = (string)Api.Get("Server/verification_code")["data"];
            string code = (string)context.Session["VerificationCode"];
            // The lower-case form is accepted, so the comparison ignores case.
            JToken answer = Api.Post("Server/getkey_pc", new { username = "tom", userpwd = "tom123", verificationCode = code.ToLower() });
            // Using the same code again is refused, because each code works once.
            int again = (int)Api.Post("Server/getkey_pc", new { username = "tom", userpwd = "tom123", verificationCode = code })["code"];
            HttpContext.Current = null;
            // The SVG draws the code as the content of a text element.
            Assert.Contains(">" + code + "</text>", svg);
            Assert.Equal(new[] { 1015, 1015, 1015 }, new[] { none, mistyped, again });
            Assert.Equal(200, (int)answer["code"]);
            string token = answer["data"]["appkey"] + "-" + answer["data"]["infokey"];
            Assert.Equal("tom", (string)Api.Call(HttpMethod.Post, "Permis/get_user_item", null, token)["data"]["UserName"]);
        }

        [Fact]
        public void TokenCheckRefusesMissingShortForgedAndExpiredTokens()
        {
            // With no Authorization header the answer is HTTP 403, not an HttpData code.
            Assert.Equal(HttpStatusCode.Forbidden, Api.Send(HttpMethod.Post, "Real/equip_state", null, null).StatusCode);
            // A value with no "-" gives 1007.
            Assert.Equal(1007, (int)Api.Call(HttpMethod.Post, "Real/equip_state", null, "onepart")["code"]);
            string infokey = Api.Token("tom").Split('-')[1];
            // The appkey is built as DES text of eight characters followed by a time, using the
            // DES_Key setting, then URL-encoded. Here the time part is not a date, giving 1008.
            string forged = HttpUtility.UrlEncode(DES.EncryptDES("abcdefghnot a date", ConfigurationManager.AppSettings["DES_Key"]));
            Assert.Equal(1008, (int)Api.Call(HttpMethod.Post, "Real/equip_state", null, forged + "-" + infokey)["code"]);
            // A time one day in the past gives 1001.
            string expired = HttpUtility.UrlEncode(DES.EncryptDES("abcdefgh" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd hh:mm:ss"), ConfigurationManager.AppSettings["DES_Key"]));
            Assert.Equal(1001, (int)Api.Call(HttpMethod.Post, "Real/equip_state", null, expired + "-" + infokey)["code"]);
            Assert.Equal(200, (int)Api.Call(HttpMethod.Post, "Real/equip_state", null, Api.Token("tom"))["code"]);
        }

        [Fact]
        public void VersionIsTheProgramsAssemblyVersion()
        {
            Assert.Equal(typeof(WebApiConfig).Assembly.GetName().Version.ToString(), (string)Api.Get("Server/version")["data"]);
        }

        [Fact]
        public void AuthNameIsTheSetting()
        {
            // The expected name comes from the test configuration's setting.
            Assert.Equal("NorreLia Test", (string)Api.Get("Server/auth_name", "tom")["data"]);
        }

        [Fact]
        public void VersionAdaptComparesWithTheUpdateServer()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(ConfigurationManager.AppSettings["UpdateAddress"]);
            listener.Start();
            try
            {
                // A server version above the program's gives "1", and one below gives "0".
                Assert.Equal("1", Adapt(listener, "99.0.0.0"));
                Assert.Equal("0", Adapt(listener, "0.1.0.0"));
            }
            finally
            {
                listener.Close();
            }
        }

        private static string Adapt(HttpListener listener, string version)
        {
            // Answers exactly one request, wrapping the chosen version as data in the API's
            // HttpStatus and HttpData answer shape.
            Task serve = listener.GetContextAsync().ContinueWith(t =>
            {
                byte[] body = Encoding.UTF8.GetBytes("{\"HttpStatus\":200,\"HttpData\":{\"code\":200,\"message\":\"OK\",\"data\":\"" + version + "\"}}");
                t.Result.Response.OutputStream.Write(body, 0, body.Length);
                t.Result.Response.Close();
            });
            JToken answer = Api.Post("Server/version_adapt", new { fromPath = "API" });
            // Waits up to five seconds, so if the request never reaches the listener the test
            // fails rather than hangs.
            Assert.True(serve.Wait(5000));
            return (string)answer["data"];
        }

        [Fact]
        public void Login_RefusesAWrongPassword()
        {
            // tom's name with admin's password gives 1002.
            Assert.Equal(1002, (int)Api.Post("Server/getkey", new { username = "tom", userpwd = "admin123" })["code"]);
        }
    }
}
