using System.Runtime.CompilerServices;

// 019 的事项页(EvroNix.Schedules)用本程序集内部的 GroupInfoModel 建分组节点
[assembly: InternalsVisibleTo("EvroNix.Schedules")]
