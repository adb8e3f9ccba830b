-- BrainMap.db schema. The program applies this file (from the Db folder beside it) the first time
-- it opens the database in a run, so each statement must be safe to run again.
CREATE TABLE IF NOT EXISTS t_sys_setting (Key TEXT PRIMARY KEY, Value TEXT);
CREATE TABLE IF NOT EXISTS t_sys_dictionarytype (Id TEXT PRIMARY KEY, Code TEXT, Name TEXT);
CREATE TABLE IF NOT EXISTS t_sys_dictionary (Id TEXT PRIMARY KEY, TypeId TEXT, Code TEXT, Name TEXT);
CREATE TABLE IF NOT EXISTS t_rs_usersetting (Id TEXT PRIMARY KEY, Userid TEXT, Key TEXT, Value TEXT, Isenabled INTEGER, ModifyTime TEXT, UNIQUE (Userid, Key));

CREATE TABLE IF NOT EXISTS t_rs_thinkingchart (Id TEXT PRIMARY KEY, DiagramId TEXT, Name TEXT, DiagramData TEXT, Subject TEXT,
  Thumbnail BLOB, Creatorid TEXT, Createtime TEXT, Modifyerid TEXT, Modifytime TEXT, State INTEGER DEFAULT 0,
  HasSynergy INTEGER DEFAULT 0, BindUser TEXT, UserId TEXT, IsRename INTEGER DEFAULT 0, IsTop INTEGER DEFAULT 0,
  Password TEXT, OpenTime TEXT);
CREATE INDEX IF NOT EXISTS ix_thinkingchart_diagram ON t_rs_thinkingchart (DiagramId);
CREATE TABLE IF NOT EXISTS t_rs_thinkingmaprelease (Id TEXT PRIMARY KEY, DiagramId TEXT, MasterDiagramId TEXT, MasterName TEXT,
  ReleaseUserId TEXT, CreateTime TEXT, IsMaster INTEGER, Versions TEXT, VersionName TEXT, Unread INTEGER,
  ParentDiagramId TEXT, ParentReleaseId TEXT, Remark TEXT, UserId TEXT);
CREATE INDEX IF NOT EXISTS ix_release_diagram ON t_rs_thinkingmaprelease (DiagramId);
CREATE INDEX IF NOT EXISTS ix_release_master ON t_rs_thinkingmaprelease (MasterDiagramId);
-- A chart's target (master) is the MasterDiagramId of its release, or its own DiagramId when unreleased.
CREATE VIEW IF NOT EXISTS v_rs_chartmaster AS SELECT c.Id AS ChartId,
  COALESCE((SELECT r.MasterDiagramId FROM t_rs_thinkingmaprelease r WHERE r.DiagramId = c.DiagramId AND r.MasterDiagramId <> '' LIMIT 1), c.DiagramId) AS MasterId
  FROM t_rs_thinkingchart c;

CREATE TABLE IF NOT EXISTS t_rs_synergyrole (Id TEXT PRIMARY KEY, MasterDiagramId TEXT, SynergyUserId TEXT, Role INTEGER,
  CreatorId TEXT, CreateTime TEXT, UNIQUE (MasterDiagramId, SynergyUserId));
CREATE TABLE IF NOT EXISTS t_rs_chartauthcache (Id TEXT PRIMARY KEY, masterId TEXT, userId TEXT, cloudId TEXT, AuthorityType INTEGER,
  AuthKey TEXT, AuthName TEXT, Condition TEXT, PropertyName TEXT, PropertyValue TEXT);

CREATE TABLE IF NOT EXISTS t_rs_attachfile (Id TEXT PRIMARY KEY, Name TEXT, Md5 TEXT, SHA1 TEXT, Size INTEGER, FilePath TEXT,
  CloudFileId TEXT, MasterDiagramId TEXT, DiagramId TEXT, NodeId TEXT, Source INTEGER, UploadUserId TEXT, Uploadtime TEXT,
  IsDeleted INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS t_rs_downloadpersistence (ObjectKey TEXT PRIMARY KEY, Id TEXT, ObjectType INTEGER, DownloadUrl TEXT,
  UserId TEXT, CreateTime TEXT, Deadline TEXT);

-- Data holds the whole ScheduleDto as JSON; its reminders live in t_rs_remindtime.
CREATE TABLE IF NOT EXISTS t_rs_schedule (Id TEXT PRIMARY KEY, UserId TEXT, MasterDiagramId TEXT, IsDeleted INTEGER, ModifyTime TEXT, Data TEXT);
CREATE TABLE IF NOT EXISTS t_rs_schedulequeue (Id TEXT PRIMARY KEY, UserId TEXT, ScheduleJson TEXT, ModifyTime TEXT);
CREATE TABLE IF NOT EXISTS t_rs_remindtime (Id TEXT, UserId TEXT, CloudRemindId TEXT, LocalRemindId TEXT, IsSynced INTEGER,
  MasterDiagramId TEXT, DiagramId TEXT, ObjectId TEXT, ObjectType INTEGER, ActionStatus INTEGER, RemindTime TEXT, DelayTime INTEGER,
  CloudModifyTime TEXT, Creator TEXT, CreateTime TEXT, Modifier TEXT, ModifyTime TEXT, AlreadyReminded INTEGER DEFAULT 0,
  RemindedTime TEXT, PRIMARY KEY (UserId, Id));

CREATE TABLE IF NOT EXISTS t_rs_friendtype (Id TEXT PRIMARY KEY, FromUserId TEXT, Name TEXT, CanEditAndDelete INTEGER, Createtime TEXT);
CREATE TABLE IF NOT EXISTS t_rs_friend (Id TEXT PRIMARY KEY, FriendTypeId TEXT, FriendType TEXT, FromUserId TEXT, UserId TEXT, Remark TEXT);

CREATE TABLE IF NOT EXISTS t_rs_thinkingmapstyle (Id TEXT PRIMARY KEY, Name TEXT, Ico BLOB, StyleType INTEGER, Sort INTEGER, IsSystemPreinstall INTEGER,
  IsHide INTEGER DEFAULT 0, StyleData TEXT, CreateTime TEXT, ModifyTime TEXT, ApplyTime TEXT);
CREATE TABLE IF NOT EXISTS t_rs_diagramdefaultstyle (DiagramId TEXT, StyleType INTEGER, StyleId TEXT, PRIMARY KEY (DiagramId, StyleType));

-- The program version this schema belongs to: ExecutedDB runs the upgrade steps when it differs from the installed version.
INSERT OR REPLACE INTO t_sys_setting (Key, Value) VALUES ('version', '1.0.0.0');
