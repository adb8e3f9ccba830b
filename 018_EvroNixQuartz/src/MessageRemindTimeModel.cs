/*
 * Carries one reminder message as plain get/set properties with no checks of their own; the
 * reminder job fills an instance and sends it as the argument of a show-message event.
 */
using System;

namespace EvroNix.Quartz
{
    public class MessageRemindTimeModel
    {
        #region fields
        /// <summary>
        /// The reminder job sets neither account ID when it builds this model, so both stay null on
        /// that path.
        /// </summary>
        private string _FromAccountID;
        private string _ToAccountID;
        /// <summary>
        /// The reminder job always sets DataState to 3 and MsgState to 0.
        /// </summary>
        private int _DataState;
        private int _MsgState;
        private string _ScheduleId;
        /// <summary>
        /// Msg puts the schedule name in 【】 brackets before the reminder text; RemindMsg holds the
        /// same text without the name.
        /// </summary>
        private string _Msg;
        private string _ScheduleName;
        private string _RemindMsg;
        private DateTime _CreateTime;
        #endregion

        #region properties

        public string FromAccountID
        {
            get { return _FromAccountID; }
            set { _FromAccountID = value; }
        }

        public string ToAccountID
        {
            get { return _ToAccountID; }
            set { _ToAccountID = value; }
        }

        public int DataState
        {
            get { return _DataState; }
            set { _DataState = value; }
        }

        public int MsgState
        {
            get { return _MsgState; }
            set { _MsgState = value; }
        }

        public string ScheduleId
        {
            get { return _ScheduleId; }
            set { _ScheduleId = value; }
        }

        public string Msg
        {
            get { return _Msg; }
            set { _Msg = value; }
        }

        public string ScheduleName
        {
            get { return _ScheduleName; }
            set { _ScheduleName = value; }
        }

        public string RemindMsg
        {
            get { return _RemindMsg; }
            set { _RemindMsg = value; }
        }

        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { _CreateTime = value; }
        }
        #endregion
    }
}
