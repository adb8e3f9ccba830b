/*
 * A request listing file features, each an MD5, a Hash and a file name, with a version and a
 * terminal source.
 */
using System;
using System.Collections.Generic;

namespace EvroNix.Web.Contract.Dto
{
    public class FileFeatureRequestDto
    {
        public string Version { get; set; }//版本号

        public List<FileFeatureDto> FileFeatureDtos { get; set; }

        public string TerminalSource { get; set; }
        /// <summary>
        /// The constructor starts the list empty, so a new request has no null list unless one is
        /// assigned.
        /// </summary>
        public FileFeatureRequestDto()
        {
            FileFeatureDtos = new List<FileFeatureDto>();
        }
    }

    public class FileFeatureDto
    {
        public string MD5 { get; set; }
        public string Hash { get; set; }

        public string FileName { get; set; }
    }
}
