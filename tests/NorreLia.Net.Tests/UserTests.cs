/*
 * These xUnit tests seed tables with Api.Sql, call the Permis, JPush and Video endpoints with
 * Api.Post or Api.Get as a named user such as "tom" or "admin", and check the JSON reply or query
 * the tables again with Api.Column and Api.Value.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class UserTests
    {
        [Fact]
        public void AddinModulesAreTheUsersOnes()
        {
            Api.Sql("insert into GWAddinModule(ID,Name,ClassName,MultiScreens) values(1,'Map','MapView',0),(2,'Video','VideoView',0)");
            // Two modules are inserted, but the assertion expects "tom" to get only module 1 back.
            Assert.Equal(new[] { "1" }, Api.Column(Api.Post("Permis/get_addin_module", null, "tom"), "ID"));
        }

        [Fact]
        public void EquipPagesAreTheUsersOnes()
        {
            Api.Sql("insert into GWEquipPages(ID,Name,Pages,MultiScreens) values(1,'Home','home.html',0),(2,'Plant','plant.html',0)");
            // Unlike "tom" in the module test, "admin" is expected to see both inserted pages.
            string[] pages = Api.Column(Api.Post("Permis/get_equip_pages", null, "admin"), "Pages");
            Assert.Contains("home.html", pages);
            Assert.Contains("plant.html", pages);
        }

        [Fact]
        public void UserItemIsTheUserWithoutPassword()
        {
            JToken user = Api.Post("Permis/get_user_item", null, "tom")["data"];
            Assert.Equal("tom", (string)user["UserName"]);
            // The user comes back with an empty UserPWD instead of the stored password.
            Assert.Equal("", (string)user["UserPWD"]);
            Assert.False((bool)user["IsAdministrator"]);
            Assert.Equal(new[] { 1, 2 }, user["Role_List"][0]["Browse_Equip_List"].ToObject<int[]>());
        }

        [Fact]
        public void AddRoleRowsInsertsThemWithTheWebPageColumnItAdds()
        {
            // GWAddinModule and GWEquipPages start without the WebPage column.
            JToken system = Api.Post("Permis/add_role_system", new { update = "11,'Web map','WebMap',0,'1'|12,'Web list, all','WebList',0,'1'" }, "admin");
            Assert.Equal(2, (int)system["data"]);
            Assert.Equal(1, (int)Api.Post("Permis/add_role_custom", new { update = "11,'Web home','web.html',0,'1'" }, "admin")["data"]);
            // The count comes back as a long, so the expected value is 2L.
            Assert.Equal(2L, Api.Value("select count(*) from GWAddinModule where WebPage='1' and ID in (11,12)"));
            Assert.Equal("web.html", Api.Value("select Pages from GWEquipPages where WebPage='1'"));
        }

        [Fact]
        public void AddPushIdRegistersThePhoneForTheUser()
        {
            JToken answer = Api.Post("JPush/add_push_id", new { id = "reg-1", phoneName = "Tom's phone", phoneModel = "X1", phoneVersion = "14" }, "tom");
            Assert.Equal(1, (int)answer["data"]);
            Assert.Equal("tom", Api.Value("select name from GW_PushMessage where id='reg-1'"));
        }

        [Fact]
        public void GetPushAllListsTheRegisteredPhones()
        {
            Api.Post("JPush/add_push_id", new { id = "reg-2", phoneName = "Spare", phoneModel = "X2", phoneVersion = "15" }, "tom");
            // The listing is read as "admin", although "tom" registered the phone.
            Assert.Contains("reg-2", Api.Column(Api.Get("JPush/get_push_all", "admin"), "id"));
        }

        [Fact]
        public void SendPushMsgSendsForAnAdministrator()
        {
            // The ids sent here are reg-1 and reg-2, the ones the two push tests above register.
            Assert.Equal("True", (string)Api.Post("JPush/send_push_msg", new { id = "reg-1,reg-2", message = "Pump alarm" }, "admin")["data"]);
        }

        [Fact]
        public void VideoConfigGivesTheUsersEquipmentVideo()
        {
            Assert.Equal(new[] { "cam1", "cam2" }, Api.Column(Api.Post("Video/video_config", null, "tom"), "related_video"));
        }

        [Fact]
        public void VideoInforGivesThatEquipmentsVideo()
        {
            // Equipment 2 alone gives only cam2, one of the two videos "tom" gets from
            // video_config.
            Assert.Equal(new[] { "cam2" }, Api.Column(Api.Post("Video/video_infor", new { equip_no = "2" }, "tom"), "related_video"));
        }
    }
}
