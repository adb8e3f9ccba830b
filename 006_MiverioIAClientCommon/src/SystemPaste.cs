/*
 * Reads clipboard text copied from a spreadsheet and returns it as a list of rows, each an array
 * of cells. The text is split into rows on newlines, each row is cleaned by mergesame_t, then
 * split on tabs. Empty clipboard text returns null, and a SystemException is logged and also
 * returns null.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 对读取系统剪贴板进行扩展
    /// </summary>
    public class SystemPaste
    {
        public static List<string[]> GetExcelPaste()
        {
            List<string[]> pasteStringList = new List<string[]>();
            try
            {
                string getstr = Clipboard.GetText();
                if (string.IsNullOrEmpty(getstr))
                {
                    return null;
                }
                // TrimEnd drops the trailing newline a spreadsheet copy ends with, so no empty last
                // row is produced; the tabs of empty leading cells stay.
                string[] strseparator = getstr.TrimEnd('\r', '\n').Split('\n');
                string[] strsplit = mergesame_t(strseparator[0]).Split('\t');
                int rowcount = strseparator.Length;
                int colowcount = strsplit.Length;
                for (int j = 0; j < rowcount; j++)
                {
                    // An empty line becomes an array holding one empty string, so rows can differ
                    // in length.
                    string getstringrow = mergesame_t(strseparator[j]);
                    if (getstringrow != null)
                    {
                        string[] strrowsplit = getstringrow.Split('\t');
                        if (strrowsplit != null)
                        {
                            pasteStringList.Add(strrowsplit);
                        }
                    }
                }
                return pasteStringList;
            }
            catch (SystemException ex)
            {
                // Only SystemException and its subclasses are caught here; other exceptions reach
                // the caller.
                LogService.LogLocal.LogLocalFactory.LogError("SystemPaste的GetExcelPaste异常：", ex);
                return null;
            }
        }
        /// <summary>
        /// \r\t\r过滤掉，并处理结尾处的\t
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string mergesame_t(string str)
        {
            // istab records whether the last kept character was a tab, so only the first tab of a
            // run survives; an empty cell between two filled ones is therefore lost and later
            // cells shift left. Example: "A\t\tB\t\r" keeps "A\tB\t", and the trailing-tab step
            // then leaves "A\tB".
            bool istab = false;
            string result = "";

            //字符串判空处理
            if (GenericObjectExtensions.IsNullOrEmpty(str)||str=='\r'.ToString())
            {
                // An empty line or a lone carriage return maps to an empty string.
                return "";
            }
            for (int i = 0; i < str.Length; i++)
            {
                char cc = str[i];
                if (cc == '\r')
                {
                    continue;
                }
                else if (cc == '\t')
                {
                    if (istab == true)
                    {
                        continue;
                    }
                    istab = true;
                }
                else
                {
                    istab = false;
                }
                result += cc;
            }
            // Tab runs are already collapsed, so at most one trailing tab remains and one removal
            // suffices.
            if (result[result.Length - 1] == '\t')
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
    }
}
