/*
 * Caches per-target function permissions and the current user's collaboration role for the client,
 * keyed by a master id string. UpdateCache replaces the permission cache with a supplied list,
 * grouping each target's entries by AuthKey and giving each updated entry a new BatchId.
 * SetCurrentMasterId selects the target used by GetCurrentClientFuncAuth, GetCurrentRole and the
 * parameterless UpdateCurrentRole; until it is called, these return the empty model, return null
 * or throw. Role lookups call ThinkingMapServiceProxy on a cache miss and store a CurrentRole
 * whose change notifications reach bound UI.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;

namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// The two dictionaries are static and therefore shared by every instance, while masterId and
    /// EmptyAuthModel belong to each instance; Instance is the instance created when the class is
    /// initialized.
    /// </summary>
    public class ClientFuncAuth
    {
        private static ClientFuncAuth _Instance = new ClientFuncAuth();

        public static ClientFuncAuth Instance
        {
            get
            {
                return _Instance;
            }
        }
        private static readonly ConcurrentDictionary<string, FuncAuthViewModel> ClientFuncAuthDics;
        private static readonly ConcurrentDictionary<string, CurrentRole> ClientRoleDic;
        /// <summary>
        /// Target selected by SetCurrentMasterId; a null or empty value means no target is
        /// selected.
        /// </summary>
        private string masterId;

        public ClientFuncAuth()
        {
            currentRole = new CurrentRole()
            {
                Role = SynergyRoleType.Observer
            };
            // Fallback returned by GetCurrentClientFuncAuth when no target is selected or cached;
            // IsEmpty marks it, and no authDic is set on it.
            EmptyAuthModel = new FuncAuthViewModel()
            {
                BatchModel = new AuthBatchViewModel()
                {
                    BatchId = Guid.NewGuid().ToString()
                },
                IsEmpty = true,
            };
        }

        static ClientFuncAuth()
        {
            ClientFuncAuthDics = new ConcurrentDictionary<string, FuncAuthViewModel>();
            ClientRoleDic = new ConcurrentDictionary<string, CurrentRole>();
        }
        public void SetCurrentMasterId(string masterId)
        {
            this.masterId = masterId;
        }
        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="funcAuthModels"></param>
        public void UpdateCache(List<TargetFuncAuthModel> funcAuthModels)
        {
            //获得要删除的masterID
            var oldTargetIds = ClientFuncAuthDics.Select(t => t.Key).ToList();
            // A null list throws here, before the cache is touched.
            var newTargetIds = funcAuthModels.Select(t => t.targetId).ToList();
            // Targets that are in the cache but absent from the new list are dropped. Example:
            // with cache {A, B} and new list [B, C], A is removed, B is updated in place and C is
            // added.
            var removeIds = oldTargetIds.Except(newTargetIds).ToList();
            foreach (var oldTargetId in removeIds)
            {
                FuncAuthViewModel model;
                ClientFuncAuthDics.TryRemove(oldTargetId, out model);
            }
            foreach (var newTargetId in newTargetIds)
            {
                // If a targetId appears twice, First always takes its earlier model, and the
                // second pass finds the entry just stored and only renews its data and BatchId.
                TargetFuncAuthModel newModel = funcAuthModels.First(t => t.targetId == newTargetId);
                Dictionary<string, List<ClientAuthModel>> dic = new Dictionary<string, List<ClientAuthModel>>();
                // Entries that share an AuthKey end up in one list under that key; a null AuthKey
                // would make dic.Add throw ArgumentNullException.
                foreach (var tempList in newModel.ClientAuths.GroupBy(t => t.AuthKey).ToList())
                {
                    List<ClientAuthModel> tempAuthModelList = new List<ClientAuthModel>();
                    foreach (var item in tempList.ToList())
                    {
                        // Copies each entry and sets Self to the owning target's AuthorityType.
                        tempAuthModelList.Add(new ClientAuthModel()
                        {
                            Condition = item.Condition,
                            PropertyValue = item.PropertyValue,
                            PropertyName = item.PropertyName,
                            Id = item.Id,
                            AuthKey = item.AuthKey,
                            AuthName = item.AuthName,
                            Self = newModel.AuthorityType
                        });
                    }
                    dic.Add(tempList.Key, tempAuthModelList);
                }
                FuncAuthViewModel model = new FuncAuthViewModel()
                {
                    authDic = dic,
                    BatchModel = new AuthBatchViewModel()
                    {
                        BatchId = Guid.NewGuid().ToString(),
                        MasterId = newModel.targetId
                    }
                };
                FuncAuthViewModel funcAuthViewModel;
                // An existing entry is updated in place rather than replaced, so anyone holding
                // that FuncAuthViewModel sees the new authDic and BatchId; an entry whose stored
                // value is null is left as it is.
                if (ClientFuncAuthDics.TryGetValue(newTargetId, out funcAuthViewModel))
                {
                    if (funcAuthViewModel != null)
                    {
                        funcAuthViewModel.authDic = model.authDic;
                        funcAuthViewModel.BatchModel.BatchId = model.BatchModel.BatchId;
                    }
                }
                else
                {
                    // Reached only when no entry exists; the update delegate of AddOrUpdate
                    // handles a concurrent insert of the same key.
                    ClientFuncAuthDics.AddOrUpdate(newTargetId, model, (key, value) => model);
                }
                // The empty model's BatchId is renewed once for each target processed, so it
                // changes on every update that contains at least one target.
                EmptyAuthModel.BatchModel.BatchId = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Empties only the permission cache; roles in ClientRoleDic stay until
        /// ClientRoleCacheClear is called.
        /// </summary>
        public void Clear()
        {
            ClientFuncAuthDics.Clear();
        }

        public FuncAuthViewModel GetCurrentClientFuncAuth()
        {
            //先获取当前的操作目标愿景ID
            //如果操作目标愿景ID是空的话 返回EmpyAuthModel
            //IdmasterId是当前愿景ID
            //判断权限字典是否包含改ID包含，返回该ID对应的字典
            //不包含返回空
            FuncAuthViewModel fuc;
            // Returns the cached model for the selected target, otherwise EmptyAuthModel.
            if (!string.IsNullOrEmpty(masterId) && ClientFuncAuthDics.TryGetValue(masterId, out fuc))
            {
                return fuc;
            }
            return EmptyAuthModel;
        }

        public CurrentRole GetCurrentRole()
        {
            if (string.IsNullOrEmpty(masterId))
            {
                return null;
            }
            return GetRole(masterId);
        }

        /// <summary>
        /// Returns the cached role first. On a miss it searches the service's list for the current
        /// user's row, and the role defaults to Owner when the list is empty or has no matching
        /// row. Example: a list that holds only other users' rows yields Owner.
        /// </summary>
        public CurrentRole GetRole(string masterId)
        {
            if (string.IsNullOrEmpty(masterId))
            {
                return null;
            }
            CurrentRole crrentRole;
            if (ClientRoleDic.TryGetValue(masterId, out crrentRole))
            {
                return crrentRole;
            }
            SynergyRoleType role = SynergyRoleType.Owner;
            var roleDtos = ThinkingMapServiceProxy.Instance.GetSynergyRole(masterId);
            if (roleDtos.Count > 0)
            {
                var roleDto = roleDtos.FirstOrDefault(T => T.SynergyUserId == SystemContext.User.UserID);
                if (roleDto != null)
                {
                    role = (SynergyRoleType)roleDto.Role;
                }
            }
            CurrentRole currentRole = new CurrentRole()
            {
                Role = role
            };
            // TryAdd leaves untouched any entry another caller stored in the meantime, and this
            // new instance is still returned.
            ClientRoleDic.TryAdd(masterId, currentRole);
            return currentRole;
        }
        /// <summary>
        /// Like GetRole but without a service call: an uncached target is recorded as Owner. A null
        /// masterId makes ConcurrentDictionary throw ArgumentNullException.
        /// </summary>
        public CurrentRole GetNewRole(string masterId)
        {
            CurrentRole crrentRole;
            if (ClientRoleDic.TryGetValue(masterId, out crrentRole))
            {
                return crrentRole;
            }
            var tempCurrentRole = new CurrentRole()
            {
                Role = SynergyRoleType.Owner
            };
            ClientRoleDic.TryAdd(masterId, tempCurrentRole);
            return tempCurrentRole;
        }
        /// <summary>
        /// Throws when no target is selected.
        /// </summary>
        public void UpdateCurrentRole()
        {
            if (string.IsNullOrEmpty(masterId))
            {
                throw new Exception("权限更新异常，当前目标愿景Id不存在");
            }
            UpdateCurrentRole(masterId);
        }
        /// <summary>
        /// Always asks the service, whatever the cache holds; an existing CurrentRole is updated in
        /// place so its PropertyChanged events reach bound UI, otherwise a new one is cached.
        /// </summary>
        public void UpdateCurrentRole(string masterId)
        {
            SynergyRoleType role = SynergyRoleType.Owner;
            var roleDtos = ThinkingMapServiceProxy.Instance.GetSynergyRole(masterId);
            if (roleDtos.Count > 0)
            {
                var roleDto = roleDtos.FirstOrDefault(T => T.SynergyUserId == SystemContext.User.UserID);
                if (roleDto != null)
                {
                    role = (SynergyRoleType)roleDto.Role;
                }
            }
            CurrentRole crrentRole;
            if (ClientRoleDic.TryGetValue(masterId, out crrentRole))
            {
                crrentRole.Role = role;
            }
            else
            {
                CurrentRole currentRole = new CurrentRole()
                {
                    Role = role
                };
                ClientRoleDic.TryAdd(masterId, currentRole);
            }
        }
        public void ClientRoleCacheClear()
        {
            ClientRoleDic?.Clear();
        }

        private CurrentRole currentRole;
        public FuncAuthViewModel EmptyAuthModel;
    }
    /// <summary>
    /// 当前权限对象
    /// </summary>
    public class CurrentRole : ViewModelBase
    {
        /// <summary>
        /// Both backing fields start at Owner, but _RoleName stays null until Role is first
        /// assigned.
        /// </summary>
        private SynergyRoleType role = SynergyRoleType.Owner;
        private int roleType = (int)SynergyRoleType.Owner;
        public SynergyRoleType Role
        {
            get
            {
                return role;
            }
            // Setting Role keeps RoleName and RoleType in step and raises notifications for each
            // property plus "CurrentRole"; assigning the same value raises them again.
            set
            {
                role = value;
                RoleName = role.ToString();
                RoleType = (int)role;
                OnPropertyChanged("CurrentRole");
                OnPropertyChanged("Role");
            }
        }
        public int RoleType
        {
            get
            {
                return roleType;
            }
            private set
            {
                roleType = value;
                OnPropertyChanged("CurrentRole");
                OnPropertyChanged("RoleType");
            }
        }
        /// <summary>
        /// Public backing store for RoleName; writing it directly raises no notification.
        /// </summary>
        public string _RoleName { get; set; }
        public string RoleName
        {
            get
            {
                return _RoleName;
            }
            private set
            {

                _RoleName = value;
                OnPropertyChanged("RoleName");
                OnPropertyChanged("CurrentRole");
            }
        }
    }
    /// <summary>
    /// One grade-table entry read by Auth.AuthKeyPropertyChanged: TargetProperty selects Visibility
    /// or IsEnabled, and PropertyValue must be of that property's type.
    /// </summary>
    public class AuthModel
    {
        /// <summary>
        /// 要修改的控件属性名
        /// </summary>
        public string TargetProperty { get; set; }
        /// <summary>
        /// 控件属性值
        /// </summary>
        public object PropertyValue { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }
        public object Condition { get; set; }

    }
    /// <summary>
    /// Permission entry built by UpdateCache, which fills Self with the owning target's
    /// AuthorityType.
    /// </summary>
    public class ClientAuthModel
    {
        public string Id { set; get; }
        public string AuthKey { set; get; }
        public string AuthName { set; get; }
        public string PropertyName { set; get; }
        public string PropertyValue { set; get; }
        public object Condition { set; get; }
        public object Self { set; get; }

    }
}
