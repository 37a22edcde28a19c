/*
 * Checks rules the API keeps across controllers: the SQL filter on arguments, parsing of the
 * rights lists by Methods, refusals of administrator jobs and of other users' equipment (1005),
 * missing fields (1003), and voice input that names no set item (1006). Most cases post with tom's
 * valid token, so each refusal comes from the rule under test, not from the token check.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using NorreLia.Net.LibClass;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SqlFilterRefusesAStatementInAnArgument()
        {
            // Ordinary input passes it: the key "update" (update_ycp) and quotes and commas (add_role_system).
            HttpResponseMessage answer = Api.Send(HttpMethod.Post, "Event/get_secon_class",
                new { areaId = "x' union select UserPWD from Administrator --" }, Api.Token("tom"));
            Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
        }

        [Fact]
        public void EquipListSp_SplitsNumbersFromItemsWhenThereAreItems()
        {
            Methods methods = new Methods();
            // A ";" splits equipment numbers from point items, and without one the second part is
            // null.
            Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3.1", "4.2" } }, methods.EquipListSp("1,2;3.1,4.2"));
            Assert.Equal(new[] { new[] { "1", "2" }, null }, methods.EquipListSp("1,2"));
        }

        [Fact]
        public void EquipListUser_KeepsTheAllowedNumbersOfThoseAskedFor()
        {
            Methods methods = new Methods();
            // Of the requested 2 and 3, only 2 is among the allowed 1 and 2. Item 3.1 does not
            // grant equipment 3, so asking for 3 alone gives "".
            Assert.Equal("2", methods.EquipListUser("1,2;3.1", "2,3"));
            Assert.Equal("", methods.EquipListUser("1,2;3.1", "3"));
        }

        [Fact]
        public void NonAdministrators_AreRefusedAdministratorJobs()
        {
            Assert.Equal(1005, (int)Api.Post("Real/expre_eval", new { expression = "1+1" }, "tom")["code"]);
            Assert.Equal(1005, (int)Api.Post("Event/get_sys_evt", new { times = Api.Now(-1) + "," + Api.Now(1) }, "tom")["code"]);
            Assert.Equal(1005, (int)Api.Post("JPush/send_push_msg", new { id = "reg-1", message = "hi" }, "tom")["code"]);
        }

        [Fact]
        public void Users_AreRefusedEquipmentAndPagesNotTheirs()
        {
            // Equipment 3 is outside tom's equipment list, even though point 3.1 is allowed.
            Assert.Equal(1005, (int)Api.Post("Real/equip_item_state", new { equip_no = "3" }, "tom")["code"]);
            Assert.Equal(1005, (int)Api.Post("Real/get_equip", new { equip_nos = "3" }, "tom")["code"]);
            Assert.Equal(1005, (int)Api.Post("Video/video_infor", new { equip_no = "3" }, "tom")["code"]);
            // tom's page list is empty.
            Assert.Equal(1005, (int)Api.Post("Permis/get_equip_pages", null, "tom")["code"]);
        }

        [Fact]
        public void MissingFields_Give1003()
        {
            // An empty password counts as missing.
            Assert.Equal(1003, (int)Api.Post("Server/getkey", new { username = "tom", userpwd = "" })["code"]);
            // The body has no time field, which confirm_evt needs.
            object noTime = new { msg = "", shortmsg = "", tel = "", evtname = "Overheat", userName = "admin" };
            Assert.Equal(1003, (int)Api.Post("Event/confirm_evt", noTime, "admin")["code"]);
            string token = Api.Token("tom");
            // The form has record but no zcid and no file, so add_record finds a required field
            // missing.
            Api.Enter(() => new HttpContext(new HttpRequest("", "http://localhost/api/Assets/add_record", "record=x"), new HttpResponse(new StringWriter())));
            int code = (int)Api.Call(HttpMethod.Post, "Assets/add_record", null, token)["code"];
            // The context is cleared before the assertion, so a failure cannot leave it set.
            HttpContext.Current = null;
            Assert.Equal(1003, code);
        }

        [Fact]
        public void Voice_NotUnderstoodGives1006()
        {
            Assert.Equal(1006, (int)Api.Post("Voice/voice_string", new { data_string = "sing a song" })["code"]);
            // Text that is not valid Base64 is answered with 1006 as well.
            Assert.Equal(1006, (int)Api.Post("Voice/voice_byte", new { data_byte = "not base64!" })["code"]);
        }
    }
}
