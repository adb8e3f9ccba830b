/*
 * Holds a client's licence grant. The grant version sets two feature flags, a display name and a
 * numeric level, and the validity time decides expiry. Only the GrantVerson setter updates the
 * flags, so writing the public backing field directly leaves them unchanged.
 */
using System;
using ThinkingTools.Admin.Security.Enum;

namespace Miverio.IA.Client.Common
{
    public class GrantModel
    {
        public GrantVersonEnum _GrantVerson = GrantVersonEnum.Unlicensed;
        public GrantVersonEnum GrantVerson
        {
            get { return _GrantVerson; }
            // Flags are only ever switched on here, never reset. Assigning ProforL and then Basic
            // leaves both flags true.
            set
            {
                _GrantVerson = value;
                switch (_GrantVerson)
                {
                    case GrantVersonEnum.StandardW: IsProfessionUseEnum = true; IsPersionUseEnum = true; break;
                    case GrantVersonEnum.Basic: IsPersionUseEnum = true; break;
                    case GrantVersonEnum.Standard: IsPersionUseEnum = true; break;
                    case GrantVersonEnum.ProforL: IsProfessionUseEnum = true; break;
                    case GrantVersonEnum.Unlicensed: break;
                }
            }
        }

        public bool IsProfessionUseEnum = false;
        public bool IsPersionUseEnum = false;
        

        /// <summary>
        /// Enum values outside the listed cases fall back to the unlicensed name, in line with
        /// Level's fallback of 0.
        /// </summary>
        public string GrantName
        {
            get {
                switch (GrantVerson)
                {
                    case GrantVersonEnum.Unlicensed: return "未授权";
                    case GrantVersonEnum.StandardW: return "试用版";
                    case GrantVersonEnum.Basic: return "基础版";
                    case GrantVersonEnum.Standard: return "分析版";
                    case GrantVersonEnum.ProforL: return "专业版";
                    default:return "未授权";
                }
            }
        }
        public DateTime? ValidityTime { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsExpire
        {
            get
            {
                // A missing validity time counts as expired. Otherwise expiry holds once the
                // current time reaches ValidityTime, so a ValidityTime equal to now already gives
                // true.
                if (ValidityTime == null) return true;
                return !(ValidityTime > DateTime.Now);
            }
        }

        public bool IsLowVersion
        {
            // True only when the version equals the product's configured lowest grant version, not
            // when it ranks below it.
            get { return GrantVerson == SystemContext.Product.LowestGrantVersionEnum; }
        }

        public string GrantSource { get; set; }

        /// <summary>
        /// Ranks versions for comparison, from Unlicensed 0 through StandardW 5, Basic 10 and
        /// Standard 15 to ProforL 50. For example, Level &gt; 10 selects only Standard and ProforL.
        /// </summary>
        public int Level
        {
            get
            {
                switch (GrantVerson)
                {
                    case GrantVersonEnum.Unlicensed: return 0;
                    case GrantVersonEnum.StandardW: return 5;
                    case GrantVersonEnum.Basic: return 10;
                    case GrantVersonEnum.Standard: return 15;
                    case GrantVersonEnum.ProforL: return 50;
                    default: return 0;
                }
            }
        }



    }
}
