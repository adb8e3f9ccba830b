/*
 * Key–value settings at system and per-user level, dictionary types with their entries, and stored
 * styles for themes and people. All of them are plain data rows with no behaviour.
 */
using System;

namespace RelationshipDepict.Dto
{
    public class SystemSettingDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class UserSettingDto
    {
        public string Id { get; set; }
        public string Userid { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// GetUserSetting returns a single row for a given Key and user id.
        /// </summary>
        public string Value { get; set; }
        public bool Isenabled { get; set; }
        public DateTime ModifyTime { get; set; }
    }

    public class DictionaryTypeDto
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class DictionaryInfoDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Links an entry to a DictionaryTypeDto by that type's Id.
        /// </summary>
        public string TypeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 主题/人员样式（StyleData 为样式内容）
    /// </summary>
    public class ThinkingMapStyleDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public byte[] Ico { get; set; }
        public int StyleType { get; set; }
        public int Sort { get; set; }
        public bool IsSystemPreinstall { get; set; }
        public bool IsHide { get; set; }
        public string StyleData { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// ModifyTime and ApplyTime are nullable, so a style that was never modified or applied can
        /// have neither.
        /// </summary>
        public DateTime? ModifyTime { get; set; }
        public DateTime? ApplyTime { get; set; }
    }
}
