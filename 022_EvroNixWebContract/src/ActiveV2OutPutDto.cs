/*
 * Result of an activation call: an overall success flag and message, plus one ActiveData entry per
 * product with that product's own success flag, message and code.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class ActiveV2OutPutDto
    {
        public bool success { get; set; }

        public string message { get; set; }

        /// <summary>
        /// Initialised to an empty list, so a result with no per-product entries holds an empty
        /// list rather than null.
        /// </summary>
        public List<ActiveData> ActiveInfos { get; set; } = new List<ActiveData>();
    }

    public class ActiveData
    {
        public string productId { get; set; }

        public bool success { get; set; }

        public string message { get; set; }

        public string code { get; set; }
    }
}
