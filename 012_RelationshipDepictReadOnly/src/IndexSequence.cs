/*
 * Hands out per-type sequence numbers that persist between runs: the constructor finds a data
 * folder, opens a memory-mapped file named after the key, and loads its dictionary, which each
 * GetIndexSequence call updates and writes back.
 */
using Miverio.IA.Infrastructure.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace RelationshipDepict.ReadOnly
{
    public class IndexSequence
    {
        private MemoryMappedFileService _memoryMappedFileService;
        private Dictionary<string, string> SequenceList;
        public IndexSequence(string key)
        {
            string dataLocation = RegistryHelper.GetRegistryData(Registry.LocalMachine, RegistryHelper.BrainMap_Uninstall, "DataLocation");
            if (!Directory.Exists(dataLocation))
            {
                // Trimming the trailing backslash makes GetParent return the base directory's
                // parent rather than the base directory itself.
                dataLocation = Path.Combine(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\')).FullName, "Data", "IndexSeq");
            }
            else
            {
                dataLocation = Path.Combine(dataLocation, "IndexSeq");
            }
            if (!Directory.Exists(dataLocation))
                Directory.CreateDirectory(dataLocation);
            var path = Path.Combine(dataLocation, key + ".is");
            _memoryMappedFileService = new MemoryMappedFileService(path);
            SequenceList = _memoryMappedFileService.ReadData();
        }

        /// <summary>
        /// A type's first call returns 1; later calls add one to the stored value, so a stored "4"
        /// returns 5 and saves "5".
        /// </summary>
        public int GetIndexSequence(string type)
        {
            int res = 1;
            if (SequenceList.ContainsKey(type))
            {
                res = int.Parse(SequenceList[type]);
                SequenceList[type] = (++res).ToString();
            } 
            else
            {
                SequenceList.Add(type, res.ToString());
            }
            // The whole dictionary is rewritten on every call.
            _memoryMappedFileService.Write(SequenceList);
            return res;
        }

    }
}
