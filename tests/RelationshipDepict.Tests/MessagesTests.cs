/*
 * Maps one fixed BrainMessageDto, an unread partner request, into three message-center view models
 * and checks which fields each one copies.
 */
using System;
using EvroNix.Messages;
using EvroNix.Web.Contract;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Message models of the message center built from the cloud's BrainMessageDto.
    /// </summary>
    public class MessagesTests
    {
        /// <summary>
        /// The nested messageDto carries the content, VersionId, ScheduleId and action fields, and
        /// the view models read these alongside the top-level ids and states.
        /// </summary>
        private static BrainMessageDto Message() => new BrainMessageDto
        {
            Id = "m1",
            FromAccountID = "bob",
            ToAccountID = "ann",
            DataState = (int)MessageDataStateEnum.VerifyMessageData,
            MsgState = (int)MessageReadStateEnum.UnRead,
            CreateTime = new DateTime(2030, 1, 1, 8, 0, 0),
            messageDto = new MessageDataDto { Msg = "Bob 请求加您为伙伴", VersionId = "v1", ScheduleId = "s1", ActionType = 3, ActionState = (int)MessageActionStateEnum.Default }
        };

        [Fact]
        public void AFriendRequestBecomesAVerifyMessageWithItsSenderAndState()
        {
            var verify = new VerifyMessageViewModel();
            verify.MapVerifyMessageViewModel(Message());

            // The verify view model takes ChartId from the nested VersionId.
            Assert.Equal(("m1", "bob", "ann", "v1"), (verify.MessageId, verify.FromAccountID, verify.ToAccountID, verify.ChartId));
            Assert.Equal("Bob 请求加您为伙伴", verify.MessageContent);
            // The enums reach the view model as ints: VerifyMessageData as 1, UnRead as 0,
            // ActionType 3, and Default as 0.
            Assert.Equal((1, 0, 3, 0), (verify.DataState, verify.MsgState, verify.ActionType, verify.ActionState));
            Assert.Equal(new DateTime(2030, 1, 1, 8, 0, 0), verify.CreateTime);
        }

        [Fact]
        public void AReminderPointsAtItsScheduleAndANoticeAtItsChart()
        {
            var remind = new RemindTimeViewModel();
            remind.MapRemindTimeViewModel(Message());
            var notice = new MessageViewModel();
            notice.MapMessageViewModel(Message());

            // From the same DTO, the reminder view takes ScheduleId, and the notice view takes
            // VersionId as its DiagramId.
            Assert.Equal("s1", remind.ScheduleId);
            Assert.Equal("v1", notice.DiagramId);
        }
    }
}
