/*
 * Exercises the Real actions: the equipment tree and states, point values, expressions, set
 * commands, configuration reads, column lists, updates and history. tom's rights decide what each
 * answer holds, and admin sees everything. Set commands are checked through the SetEvt rows the
 * host writes, and updates through the tables themselves.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class RealTests
    {
        [Fact]
        public void EquipTreeIsCutToTheUsersEquipment()
        {
            JToken tree = Api.Post("Real/equip_tree", null, "tom")["data"];
            // Only string-valued EquipNo properties count, wherever they sit in the nested tree.
            // For tom they must be exactly "1" and "2", in document order.
            string[] equipment = ((JContainer)tree).Descendants().OfType<JProperty>().Where(p => p.Name == "EquipNo" && p.Value.Type == JTokenType.String)
                .Select(p => (string)p.Value).ToArray();
            Assert.Equal(new[] { "1", "2" }, equipment);
            Assert.Equal("Group 1", (string)tree["GWEquipTreeItems"][0]["Name"]);
            // admin's tree is searched as text for equipment 3, which tom's lacks.
            Assert.Contains("Equipment 3", Api.Post("Real/equip_tree", null, "admin")["data"].ToString());
        }

        [Fact]
        public void EquipStateGivesTheEquipmentTheUserMaySee()
        {
            // Equipment 3 is left out for tom, even though he may browse its point 3.1.
            Assert.Equal(new[] { "1", "2" }, Api.Column(Api.Post("Real/equip_state", null, "tom"), "m_iEquipNo"));
            Assert.Equal(new[] { "Pump", "Fan", "Door" }, Api.Column(Api.Post("Real/equip_state", null, "admin"), "m_EquipNm"));
        }

        [Fact]
        public void EquipItemStateGivesThatEquipment()
        {
            JToken answer = Api.Post("Real/equip_item_state", new { equip_no = "2" }, "tom");
            Assert.Equal(200, (int)answer["code"]);
            Assert.Equal("Fan", (string)answer["data"]["EquipItem"]["m_EquipNm"]);
        }

        [Fact]
        public void PointStatesGiveTheNewestValues()
        {
            // 23 is the newest of the three C rows for point 1.1 (the 13:00 row). The yx point's
            // only row has the value 1.
            Assert.Equal(23, (double)Api.Post("Real/equip_ycp_state", new { equip_no = "1", ycp_no = "1" }, "tom")["data"]["m_YCValue"]);
            Assert.Equal(1, (double)Api.Post("Real/equip_yxp_state", new { equip_no = "1", yxp_no = "1" }, "tom")["data"]["m_YXState"]);
        }

        [Fact]
        public void ExpreEvalComputesTheExpression()
        {
            // Only admin is used here, because tom is refused this action with 1005.
            Assert.Equal(9, (int)Api.Post("Real/expre_eval", new { expression = "(1+2)*3" }, "admin")["data"]);
        }

        [Fact]
        public void SetCommandsAreRecordedByTheHost()
        {
            // Each entry pairs an action name with its body. All of them target equipment 1, which
            // tom may control, and set item 1.1, which he may set.
            object[][] commands =
            {
                new object[] { "setup", new { equip_no = "1", main_instr = "on", mino_instr = "m", value = "5" } },
                new object[] { "setup_a", new { equip_no = "1", set_no = "1" } },
                new object[] { "setup_b", new { equip_no = "1", set_no = "1", value = "7" } },
                new object[] { "setup_c", new { equip_no = "1", main_instr = "c", mino_instr = "m", value = "1", type = "t" } },
                new object[] { "setup_d", new { equip_no = "1", main_instr = "d", mino_instr = "m", value = "2" } }
            };
            foreach (object[] command in commands)
            {
                Assert.Equal(201, (int)Api.Post("Real/" + command[0], command[1], "tom")["code"]);
            }
            // Takes tom's last five SetEvt rows on equipment 1, newest first, and reverses them
            // into sending order.
            string[] recorded = Api.Rows("select event from SetEvt where operator='tom' and equip_no=1 order by rowid desc limit 5")
                .Cast<System.Data.DataRow>().Select(r => (string)r[0]).Reverse().ToArray();
            // setup and setup_d join main_instr, mino_instr and value. setup_a gives the SetParm
            // name, setup_b adds the value, and setup_c adds type as a fourth part.
            Assert.Equal(new[] { "on m 5", "Start pump", "Start pump 7", "c m 1 t", "d m 2" }, recorded);
        }

        [Fact]
        public void ConfigurationRowsAreThoseOfTheAllowedEquipment()
        {
            foreach (string action in new[] { "get_equip", "get_ycp", "get_yxp", "get_setparm" })
            {
                // Asking for equipment 1, 2 and 3 returns only the rows of 1 and 2 from each
                // table.
                Assert.Equal(new[] { "1", "2" }, Api.Column(Api.Post("Real/" + action, new { equip_nos = "1,2,3" }, "tom"), "equip_no"));
            }
        }

        [Fact]
        public void SingleConfigurationRowIsThatRow()
        {
            Assert.Equal("Temp", (string)Api.Post("Real/get_ycp_single", new { equip_no = "1", ycp_no = "1" }, "tom")["data"][0]["yc_nm"]);
            Assert.Equal("Run", (string)Api.Post("Real/get_yxp_single", new { equip_no = "1", yxp_no = "1" }, "tom")["data"][0]["yx_nm"]);
            Assert.Equal("Start pump", (string)Api.Post("Real/get_setparm_single", new { equip_no = "1", set_no = "1" }, "tom")["data"][0]["set_nm"]);
        }

        [Fact]
        public void ColumnListsNameTheTablesColumnsWithALabelEach()
        {
            // Each action suffix is paired with the real table name whose columns the answer is
            // checked against.
            string[][] tables = { new[] { "equip", "Equip" }, new[] { "ycp", "ycp" }, new[] { "yxp", "yxp" }, new[] { "setparm", "SetParm" } };
            foreach (string[] table in tables)
            {
                JToken lists = Api.Post("Real/get_" + table[0] + "_column", null, "tom")["data"];
                System.Data.DataColumnCollection columns = AlarmCenter.DataCenter.DataCenter.db_proxy.GetDataTableFromSQL("select * from " + table[1]).Columns;
                // The answer holds two parallel lists, names and labels, so their lengths must
                // match.
                Assert.Equal(lists[0].Count(), lists[1].Count());
                // The column name is the failure message, so a failing run shows which listed
                // column is not real.
                Assert.All(lists[0], name => Assert.True(columns.Contains((string)name), (string)name));
            }
        }

        [Fact]
        public void UpdatesChangeTheConfiguration()
        {
            // Update wraps a single row into an array, and data is the number of rows applied.
            Assert.Equal(1, (int)Update("update_equip", new { equip_no = "3", name = "equip_detail", value = "gate" }, "admin")["data"]);
            // Two rows set the same cell, first to null and then to "rad". Both are counted, and
            // the later value stays.
            Assert.Equal(2, (int)Update("update_ycp", new object[] { new { equip_no = "3", yc_no = "1", name = "unit", value = (string)null },
                new { equip_no = "3", yc_no = "1", name = "unit", value = "rad" } }, "admin")["data"]);
            Assert.Equal(1, (int)Update("update_yxp", new { equip_no = "3", yx_no = "1", name = "evt_01", value = "opened" }, "admin")["data"]);
            Assert.Equal(1, (int)Update("update_setparm", new { equip_no = "3", set_no = "1", name = "value", value = "9" }, "admin")["data"]);
            Assert.Equal("gate", Api.Value("select equip_detail from Equip where equip_no=3"));
            Assert.Equal("rad", Api.Value("select unit from ycp where equip_no=3"));
            Assert.Equal("opened", Api.Value("select evt_01 from yxp where equip_no=3"));
            Assert.Equal("9", Api.Value("select value from SetParm where equip_no=3"));
            // A row that does not fit the table fails the whole update.
            Assert.Equal(1004, (int)Update("update_ycp", new object[] { new { equip_no = "3", yc_no = "1", name = "unit", value = "K" },
                new { equip_no = "3", yc_no = "1", name = "unit", value = "X", note = "" } }, "admin")["code"]);
            // The first row's "K" was not kept either, so unit is still "rad".
            Assert.Equal("rad", Api.Value("select unit from ycp where equip_no=3"));
        }

        private static JToken Update(string action, object rows, string user)
        {
            // The update actions take one field, update, holding a JSON array as a string. A
            // single object becomes a one-element array, and an object[] is sent as it is.
            return Api.Post("Real/" + action, new { update = JsonConvert.SerializeObject(rows is object[] ? rows : new[] { rows }) }, user);
        }

        [Fact]
        public void HistoryGivesThePointsInTheTimeRange()
        {
            // Only the 11:00 value, 21.5, lies between 10:30 and 12:00. The 10:00 and 13:00 rows
            // fall outside.
            JToken answer = Api.Post("Real/get_ycp_history",
                new { begin_time = "2024-05-01 10:30:00", end_time = "2024-05-01 12:00:00", equip_no = "1", ycp_no = "1" }, "tom");
            Assert.Equal(new[] { "21.5" }, Api.Column(answer, "value"));
        }

        [Fact]
        public void SetCommand_RefusedWithoutControlRight()
        {
            // The count is taken before and after, to show that refused commands write no SetEvt
            // row.
            int before = Api.Rows("select * from SetEvt where operator='tom'").Count;
            // tom may browse equipment 2 but not control it.
            Assert.Equal(1005, (int)Api.Post("Real/setup", new { equip_no = "2", main_instr = "on", mino_instr = "m", value = "1" }, "tom")["code"]);
            Assert.Equal(1005, (int)Api.Post("Real/setup_a", new { equip_no = "2", set_no = "1" }, "tom")["code"]);
            // ann has no control rights, so even equipment 1 is refused.
            Assert.Equal(1005, (int)Api.Post("Real/setup_a", new { equip_no = "1", set_no = "1" }, "ann")["code"]);
            Assert.Equal(before, Api.Rows("select * from SetEvt where operator='tom'").Count);
        }

        [Fact]
        public void Update_SkipsUnknownColumnAndOtherUsersEquipment()
        {
            // Of the three rows, one is valid, one names an unknown column, and one is on
            // equipment 3, which tom may not change. Only the first is applied, and data is 1.
            JToken answer = Update("update_ycp", new object[]
            {
                new { equip_no = "1", yc_no = "1", name = "unit", value = "K" },
                new { equip_no = "1", yc_no = "1", name = "no_such_column", value = "x" },
                new { equip_no = "3", yc_no = "1", name = "unit", value = "X" }
            }, "tom");
            Assert.Equal(1, (int)answer["data"]);
            Assert.Equal("K", Api.Value("select unit from ycp where equip_no=1"));
            // NotEqual is used because an earlier test may have left "rad" in this cell.
            Assert.NotEqual("X", Api.Value("select unit from ycp where equip_no=3"));
        }
    }
}
