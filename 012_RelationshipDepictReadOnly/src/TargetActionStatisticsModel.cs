/*
 * Counts how many targets of one diagram operation have finished, so that the operation can be
 * ended when all are done. AddTarget records expected values by id. Each call to IsTargetAllFinish
 * either counts one target unconditionally or checks a reported value against the stored one. When
 * TargetNum reaches TargetCount, IsBegin is cleared and TargetAction is reset.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 目标操作统计模型
    /// </summary>
    internal class TargetActionStatisticsModel
    {
        /// <summary>
        /// 图ID
        /// </summary>
        public string diagramId;
        /// <summary>
        /// 目标总数
        /// </summary>
        public int TargetCount;
        /// <summary>
        /// 目标序号
        /// </summary>
        public int TargetNum;
        /// <summary>
        /// 目标集合
        /// </summary>
        private Dictionary<string, object> TargetDic = new Dictionary<string, object>();
        /// <summary>
        /// 是否开始
        /// </summary>
        public bool IsBegin;
        /// <summary>
        /// 目标操作
        /// </summary>
        public TargetActionEnum TargetAction;
        /// <summary>
        /// 增加目标
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="targetValue"></param>
        public void AddTarget(string targetId, object targetValue)
        {
            // The indexer overwrites an existing entry, so adding the same id twice keeps one
            // expected value.
            TargetDic[targetId] = targetValue;
        }

        /// <summary>
        /// 目标是否均已结束
        /// </summary>
        /// <returns></returns>
        public bool IsTargetAllFinish(string targetId = null,object targetValue=null)
        {
            // With no arguments, the call counts one finished target without checking any value.
            if (targetValue == null && targetId == null)
            {
                TargetNum++;
                // The test is equality, so true is returned only on the call that makes the two
                // counts meet.
                if (TargetNum == TargetCount)
                {
                    IsBegin = false;
                    TargetAction = TargetActionEnum.无;
                    return true;
                }
            }
            //目标值完成
            if (targetId != null && TargetDic.TryGetValue(targetId,out object tv))
            {
                // A double counts as reached within a tolerance below 2. For example, a stored
                // 100.0 and a reported 98.5 give a difference of 1.5 and match, while 97.0 does
                // not. Outside the tolerance, control falls through to the Equals check.
                if (targetValue is double)
                {
                    double nv = (double)targetValue;
                    if (tv is double)
                    {
                        var ov = (double)tv;
                        if (Math.Abs(nv-ov)< 2)
                        {
                            TargetNum++;
                            // Removing the entry means a repeated report for the same id is not
                            // counted again.
                            TargetDic.Remove(targetId);
                            if (TargetNum == TargetCount)
                            {
                                IsBegin = false;
                                TargetAction = TargetActionEnum.无;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                //其它
                if (tv.Equals(targetValue))
                {
                    TargetNum++;
                    TargetDic.Remove(targetId);
                    if (TargetNum == TargetCount)
                    {
                        IsBegin = false;
                        TargetAction = TargetActionEnum.无;
                        return true;
                    }
                }
            }
            // Reached for an unknown id, a value that does not match, or a match that has not yet
            // completed the count.
            return false;
        }
    }
}
