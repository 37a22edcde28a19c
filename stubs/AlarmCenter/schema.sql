-- Stand-in for the AlarmCenter host's database: the tables and columns the back end's SQL names,
-- plus what the stand-in itself keeps (users, history, maintenance records, images).
CREATE TABLE Equip (equip_no INTEGER PRIMARY KEY, equip_nm TEXT, related_pic TEXT, related_video TEXT, ZiChanID TEXT, PlanNo TEXT,
  equip_detail TEXT, acc_cyc INTEGER, proc_advice TEXT, out_of_contact TEXT, contacted TEXT, event_wav TEXT, communication_drv TEXT,
  local_addr TEXT, equip_addr TEXT, communication_param TEXT, communication_time_param TEXT, AlarmRiseCycle INTEGER,
  raw_equip_no INTEGER, tabname TEXT, attrib INTEGER, SafeTime TEXT, alarm_scheme INTEGER);
CREATE TABLE ycp (equip_no INTEGER, yc_no INTEGER, yc_nm TEXT, val_min REAL, restore_min REAL, restore_max REAL, val_max REAL, unit TEXT,
  related_pic TEXT, related_video TEXT, ZiChanID TEXT, PlanNo TEXT, curve_rcd INTEGER, mapping INTEGER, curve_limit REAL,
  yc_min REAL, yc_max REAL, physic_min REAL, physic_max REAL, val_trait INTEGER, main_instruction TEXT, minor_instruction TEXT,
  alarm_acceptable_time INTEGER, restore_acceptable_time INTEGER, alarm_repeat_time INTEGER, proc_advice TEXT, lvl_level INTEGER,
  AlarmRiseCycle INTEGER, outmin_evt TEXT, outmax_evt TEXT, wave_file TEXT, alarm_shield TEXT, SafeTime TEXT, alarm_scheme INTEGER);
CREATE TABLE yxp (equip_no INTEGER, yx_no INTEGER, yx_nm TEXT, evt_01 TEXT, evt_10 TEXT, related_pic TEXT, related_video TEXT,
  ZiChanID TEXT, PlanNo TEXT, inversion INTEGER, proc_advice_r TEXT, proc_advice_d TEXT, level_r INTEGER, level_d INTEGER,
  initval INTEGER, val_trait INTEGER, main_instruction TEXT, minor_instruction TEXT, alarm_acceptable_time INTEGER,
  restore_acceptable_time INTEGER, alarm_repeat_time INTEGER, wave_file TEXT, alarm_shield TEXT, AlarmRiseCycle INTEGER,
  SafeTime TEXT, alarm_scheme INTEGER);
CREATE TABLE SetParm (equip_no INTEGER, set_no INTEGER, set_nm TEXT, set_type TEXT, main_instruction TEXT, minor_instruction TEXT,
  record INTEGER, action TEXT, value TEXT, canexecution INTEGER);
CREATE TABLE YcYxEvt (equip_no INTEGER, ycyx_no INTEGER, ycyx_type TEXT, event TEXT, time DATETIME, level INTEGER,
  confirmed INTEGER DEFAULT 0, proc_advice TEXT, confirm_user TEXT, confirm_time DATETIME);
CREATE TABLE SetEvt (equip_no INTEGER, event TEXT, operator TEXT, time DATETIME);
CREATE TABLE SysEvt (event TEXT, time DATETIME);
CREATE TABLE GWSnapshotConfig (ID INTEGER, SnapshotName TEXT, SnapshotLevelMin INTEGER, SnapshotLevelMax INTEGER);
CREATE TABLE GWAddinModule (ID INTEGER, Name TEXT, ClassName TEXT, MultiScreens INTEGER);
CREATE TABLE GWEquipPages (ID INTEGER, Name TEXT, Pages TEXT, MultiScreens INTEGER);
CREATE TABLE Administrator (Administrator TEXT PRIMARY KEY, UserPWD TEXT, IsAdministrator INTEGER DEFAULT 0, MobileTel TEXT,
  Browse_Equip_List TEXT, Browse_SpecialEquip_List TEXT, Control_Equip_List TEXT, Control_SetItem_List TEXT,
  AddinModule_List TEXT, Browse_Pages_List TEXT);
CREATE TABLE Area_drug (ID INTEGER, parenId TEXT, drugName TEXT);
CREATE TABLE DrugManager2 (drugName TEXT, drugCenter TEXT, areaCore TEXT, addStr TEXT);
CREATE TABLE ycyx_history (equip_no INTEGER, ycyx_type TEXT, ycyx_no INTEGER, time DATETIME, value REAL);
CREATE TABLE WeihuRecord (zcid TEXT, user TEXT, record TEXT, time DATETIME);
CREATE TABLE WeihuFile (zcid TEXT, data BLOB);
CREATE TABLE ZCImage (zcid TEXT PRIMARY KEY, data BLOB);
