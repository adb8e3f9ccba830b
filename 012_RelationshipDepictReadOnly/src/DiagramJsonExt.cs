namespace RelationshipDepict.ReadOnly
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// ﻿<summary>The diagram json ext.</summary>
    public static class DiagramJsonExt
    {
        #region Public Methods and Operators

        /// ﻿<summary>The get template date str.</summary>
        /// ﻿<param name="sourceStr">The source str.</param>
        /// ﻿<returns>The ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/>.</returns>
        public static string GetTemplateDateStr(this string sourceStr)
        {
            string destinationStr = sourceStr;
            MatchCollection matchstrList = Regex.Matches(
                sourceStr, "(?<=\\\"Id\\\":\\\")(?<id>(\\w|-){36})(?<!\\\")");

            Dictionary<string, string> replaceRecords = new Dictionary<string, string>();
            foreach (Match mstr in matchstrList)
            {
                if (!replaceRecords.ContainsKey(mstr.Value))
                {
                    string destinationIdstr = Guid.NewGuid().ToString();
                    destinationStr = Regex.Replace(destinationStr, mstr.Value, destinationIdstr);
                    replaceRecords.Add(mstr.Value, destinationIdstr);
                }
            }

            return destinationStr;
        }

        /// ﻿<summary>The get diagram json ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/> str.</summary>
        /// ﻿<param name="sourceStr">The source ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/> str.</param>
        /// ﻿<returns>The ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/>.</returns>
        public static string GetDiagramJsonStr(this string sourceStr)
        {
            string destinationStr = sourceStr;
            MatchCollection matchstrList = Regex.Matches(
                sourceStr, "(?<=\\\"Id\\\": \\\")(?<id>(\\w|-){36})(?<!\\\")");

            Dictionary<string, string> replaceRecords = new Dictionary<string, string>();
            foreach (Match mstr in matchstrList)
            {
                if (!replaceRecords.ContainsKey(mstr.Value))
                {
                    string destinationIdstr = Guid.NewGuid().ToString();
                    destinationStr = Regex.Replace(destinationStr, mstr.Value, destinationIdstr);
                    replaceRecords.Add(mstr.Value, destinationIdstr);
                }
            }

            return destinationStr;
        }

        /// ﻿<summary>The get paste copy date str.</summary>
        /// ﻿<param name="sourceStr">The source ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/> str.</param>
        /// ﻿<returns>The ﻿﻿﻿﻿﻿﻿﻿﻿<see cref="string"/>.</returns>
        public static string GetPasteCopyDateStr(this string sourceStr)
        {
            string destinationStr = sourceStr;
            MatchCollection matchstrList = Regex.Matches(
                sourceStr, "(?<=\\\\\"Id\\\\\":\\\\\")(?<id>(\\w|-){36})(?<!\\\\\")");

            Dictionary<string, string> replaceRecords = new Dictionary<string, string>();
            foreach (Match mstr in matchstrList)
            {
                if (!replaceRecords.ContainsKey(mstr.Value))
                {
                    string destinationIdstr = Guid.NewGuid().ToString();
                    destinationStr = Regex.Replace(destinationStr, mstr.Value, destinationIdstr);
                    replaceRecords.Add(mstr.Value, destinationIdstr);
                }
            }

            return destinationStr;
        }

        #endregion
    }
}
