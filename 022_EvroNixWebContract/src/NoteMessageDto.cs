/*
 * Carries a mobile number and a Range string, plus the Version inherited from WepApiBaseDto.
 */
using System;

namespace EvroNix.Web.Contract
{
    public class NoteMessageDto : WepApiBaseDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile
        {
            get;
            set;
        }

        public string Range
        {
            get;
            set;
        }

    }
}
