/*
 * Checks how ClientFuncAuth.Instance.GetRole finds the current user's role on a diagram from roles
 * synced into local data. A user listed for a diagram gets the listed role, while a diagram with
 * no stored roles gives Owner.
 */
using System.Collections.Generic;
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using Xunit;

namespace RelationshipDepict.Tests
{
    [Collection("SystemContext.User")]
    public class AuthTests
    {
        [Fact]
        public void RoleComesFromTheTargetsRolesAndIsOwnerWithoutOne()
        {
            string member = LocalData.NewId(), target = LocalData.NewId(), ownTarget = LocalData.NewId();
            // Only target gets roles, and its Owner row belongs to another user. ownTarget has no
            // rows at all, which is the case that must yield Owner.
            LocalData.Service.SynchSynergyRole(new List<SynergyRoleDto>
            {
                new SynergyRoleDto { MasterDiagramId = target, SynergyUserId = member, Role = (int)SynergyRoleType.GeneralUser },
                new SynergyRoleDto { MasterDiagramId = target, SynergyUserId = LocalData.NewId(), Role = (int)SynergyRoleType.Owner },
            });
            SystemContext.User = new AppUserInfo { UserID = member };

            Assert.Equal(SynergyRoleType.GeneralUser, ClientFuncAuth.Instance.GetRole(target).Role);
            Assert.Equal(SynergyRoleType.Owner, ClientFuncAuth.Instance.GetRole(ownTarget).Role);
        }
    }
}
