using System;
using System.Collections.Generic;
using System.Linq;
using ThinkingTools.Admin.Security.Enum;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// The installed product and the grants (editions) it holds. No grant is held until the licence
    /// service gives one, so the product stays at its lowest edition.
    /// </summary>
    public class ProductInfo
    {
        public string ProductId { get; set; }

        public string ProductName { get; set; }

        public string ProductType { get; set; }

        public string Version { get; set; }

        public Version InstalledVersion { get; set; }

        public string VersionType { get; set; }

        public string PeriodIdentification { get; set; }

        public GrantVersonEnum LowestGrantVersionEnum { get; set; } = GrantVersonEnum.Unlicensed;

        public List<GrantModel> Grants { get; } = new List<GrantModel>();

        /// <summary>
        /// A new list each read: the products whose activation is asked for.
        /// </summary>
        public List<string> GetActivateProductIds => string.IsNullOrEmpty(ProductId) ? new List<string>() : new List<string> { ProductId };

        public List<GrantModel> GetAllGrants() => Grants.ToList();

        public List<GrantModel> GetValidGrants() => Grants.Where(g => !g.IsExpire).ToList();

        /// <summary>
        /// The edition of the highest valid grant, else the lowest edition.
        /// </summary>
        public GrantVersonEnum GetCurrentEnum()
        {
            var best = GetValidGrants().OrderByDescending(g => g.Level).FirstOrDefault();
            return best?.GrantVerson ?? LowestGrantVersionEnum;
        }

        public bool MaxLevelIsMinLevel() => GetCurrentEnum() == LowestGrantVersionEnum;

        public bool IsProfession() => GetValidGrants().Any(g => g.IsProfessionUseEnum);
    }
}
