/*
 * Covers the Event actions: live alarms filtered by level and rights, per-level counts, confirming
 * with text messages, history over a time range, and the drug tables. Alarms() resets YcYxEvt to
 * seven fixed rows for the tests that need them. The history tests build their window with
 * Api.Now.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorreLia.Net.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Live alarms: tom may see equipment 1 and 2 and point 3.1, not 3.2; "F" is confirmed.
        /// </summary>
        private static void Alarms()
        {
            // Rows: A (1.1, level 1), B (2.1, level 2), C (3.1, level 2), D (3.2, level 1), E
            // (1.1, level 5), F (1.1, level 1, confirmed), G (2.1, level 3).
            Api.Sql("delete from YcYxEvt; insert into YcYxEvt(equip_no,ycyx_no,ycyx_type,event,time,level,confirmed) values"
                + "(1,1,'C','A','2024-05-01 09:00:00',1,0),(2,1,'X','B','2024-05-01 09:00:00',2,0),(3,1,'C','C','2024-05-01 09:00:00',2,0),"
                + "(3,2,'C','D','2024-05-01 09:00:00',1,0),(1,1,'C','E','2024-05-01 09:00:00',5,0),(1,1,'C','F','2024-05-01 09:00:00',1,1),"
                + "(2,1,'X','G','2024-05-01 09:00:00',3,0)");
        }

        [Fact]
        public void AlarmConfigGivesTheSnapshotConfiguration()
        {
            Api.Sql("insert into GWSnapshotConfig values(7,'Fire',1,9)");
            Assert.Contains("Fire", Api.Column(Api.Post("Event/alarm_config", null, "tom"), "SnapshotName"));
        }

        [Fact]
        public void RealEvtGivesUnconfirmedAlarmsOfTheLevelsTheUserMaySee()
        {
            Alarms();
            // F is left out as confirmed. tom gets A, B and C but not D, since he may browse only
            // point 3.1 of equipment 3. admin gets all four, and ann, who may browse only 3.1,
            // gets C.
            Assert.Equal(new[] { "A", "B", "C" }, Api.Column(Api.Post("Event/real_evt", new { levels = "1,2" }, "tom"), "EventMsg"));
            Assert.Equal(new[] { "A", "B", "C", "D" }, Api.Column(Api.Post("Event/real_evt", new { levels = "1,2" }, "admin"), "EventMsg"));
            Assert.Equal(new[] { "C" }, Api.Column(Api.Post("Event/real_evt", new { levels = "1,2" }, "ann"), "EventMsg"));
        }

        [Fact]
        public void RealEvtCountCountsPerLevelGroup()
        {
            Alarms();
            // Groups are split by "/" and levels within a group by ",". For tom: 1,2 gives A, B, C
            // = 3; 3 gives G = 1; 4 gives 0; 5 gives E = 1; 6 gives 0.
            Assert.Equal("3,1,0,1,0", (string)Api.Post("Event/real_evt_count", new { levels = "1,2/3/4/5/6" }, "tom")["data"]);
        }

        [Fact]
        public void ConfirmEvtTakesTheAlarmOffTheLiveListAndTextsThePhones()
        {
            Api.Sql("insert into YcYxEvt(equip_no,ycyx_no,ycyx_type,event,time,level) values(1,1,'C','Overheat','2024-05-01 10:00:00',1)");
            // telUser names users to text, and tom's phone 13800000002 must appear in SMS.txt
            // afterwards.
            JToken answer = Api.Post("Event/confirm_evt", new { msg = "fan on", shortmsg = "true", tel = "", telUser = new[] { "tom" },
                evtname = "Overheat", time = "2024-05-01 10:00:00.000000", userName = "admin" }, "admin");
            Assert.True((bool)answer["data"]);
            // A confirm of an unknown alarm answers 1004, and its tel must never reach SMS.txt.
            Assert.Equal(1004, (int)Api.Post("Event/confirm_evt", new { msg = "", shortmsg = "true", tel = "13800000009",
                evtname = "No such alarm", time = "2024-05-01 10:00:00.000000", userName = "admin" }, "admin")["code"]);
            Assert.DoesNotContain("Overheat", Api.Column(Api.Post("Event/real_evt", new { levels = "1" }, "admin"), "EventMsg"));
            // Api's setup deletes SMS.txt, so it holds only texts sent during this run.
            string sms = File.ReadAllText(Path.Combine(Api.Root, "SMS.txt"));
            Assert.Contains("13800000002", sms);
            Assert.Contains("Overheat", sms);
            Assert.DoesNotContain("13800000009", sms);
        }

        [Fact]
        public void EventHistoryGivesTheRowsInTheTimeRange()
        {
            string times = Api.Now(-1) + "," + Api.Now(1);
            // The SysEvt row from 48 hours ago lies outside the window and must not be returned.
            Api.Sql("insert into YcYxEvt(equip_no,ycyx_no,ycyx_type,event,time,level,confirmed) values(2,1,'C','Fan stalled','" + Api.Now(0) + "',1,1);"
                + "insert into SysEvt values('Server started','" + Api.Now(0) + "'),('Old start','" + Api.Now(-48) + "')");
            // This SetEvt row's event is main_instr, mino_instr and value joined by spaces: "speed
            // up 3".
            Api.Post("Real/setup", new { equip_no = "2", main_instr = "speed", mino_instr = "up", value = "3" }, "admin");
            Assert.Contains("Fan stalled", Api.Column(Api.Post("Event/get_equip_evt", new { times, equip_nos = "2" }, "tom"), "event"));
            JToken set = Api.Post("Event/get_set_evt", new { times, equip_nos = "2" }, "tom");
            Assert.Contains("speed up 3", Api.Column(set, "event"));
            Assert.Contains("admin", Api.Column(set, "operator"));
            Assert.Equal(new[] { "Server started" }, Api.Column(Api.Post("Event/get_sys_evt", new { times }, "admin"), "event"));
        }

        [Fact]
        public void SeconClassGivesTheDrugTypesOfTheArea()
        {
            Api.Sql("insert into Area_drug values(1,'A1','Aspirin'),(2,'B2','Ibuprofen')");
            Assert.Equal(new[] { "Aspirin" }, Api.Column(Api.Post("Event/get_secon_class", new { areaId = "A1" }, "tom"), "drugName"));
        }

        [Fact]
        public void SetDrugDataWritesOneRow()
        {
            // The quote in the name is read back with SQL quote doubling, 'O''Brien mix'.
            JToken answer = Api.Post("Event/set_drug_data", new { name = "O'Brien mix", jwd = "30.1,120.2", areaCode = "A1", addStr = "Ward 3" }, "tom");
            Assert.Equal(1, (int)answer["data"]);
            Assert.Equal("30.1,120.2", Api.Value("select drugCenter from DrugManager2 where drugName='O''Brien mix'"));
        }
    }
}
