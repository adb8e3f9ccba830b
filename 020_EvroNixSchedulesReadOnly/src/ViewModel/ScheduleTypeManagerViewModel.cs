/*
 * Manages schedule categories for the manager view. AllScheduleTypeModels holds every item,
 * including deleted ones, and ScheduleTypeModels is the visible list bound to the view.
 * Initialized must run once after construction: it seeds three sample types, then Init rebuilds
 * the visible list from the full one. The add command puts a new item in both lists, while delete
 * only flags the item and drops it from the visible list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.ReadOnly.View;

namespace EvroNix.Schedules.ReadOnly.ViewModel
{
    [RegisterViewModelUrl(typeof(ScheduleTypeManagerView))]
    public class ScheduleTypeManagerViewModel : HViewModelBase
    {
        /// <summary>
        /// Commands are wired here, but both lists stay empty until Initialized is called.
        /// </summary>
        public ScheduleTypeManagerViewModel()
        {
            AllScheduleTypeModels = new List<ScheduleTypeModel>();
            ScheduleTypeModels = new ObservableCollection<ScheduleTypeModel>();
            AddNewTypeCommand = new DelegateCommand(AddNewTypeCommandExecute);
            DeleteTypeCommand = new DelegateCommand(DeleteTypeCommandExecute);
            CancelCommand = new DelegateCommand(CancelCommandExecute);
            SaveCommand = new DelegateCommand(SaveCommandExecute);
        }

        /// <summary>
        /// Order matters: Init filters and sorts AllScheduleTypeModels, so seeding must come first.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            TestLoadData();

            Init();
        }

        /// <summary>
        /// 测试数据
        /// </summary>
        private void TestLoadData()
        {
            // The names are set in initializers while the old name is still null, so IsReanme
            // stays false.
            ScheduleTypeModel testType1 = new ScheduleTypeModel
            {
                ScheduleTypeId = Guid.NewGuid().ToString(),
                ScheduleTypeName = "工作",
                CreateTime = DateTime.Now,
                IsDelete = false,
                IsNew = false,
            };
            AllScheduleTypeModels.Add(testType1);
            ScheduleTypeModel testType2 = new ScheduleTypeModel
            {
                ScheduleTypeId = Guid.NewGuid().ToString(),
                ScheduleTypeName = "生活",
                CreateTime = DateTime.Now,
                IsDelete = false,
                IsNew = false,
            };
            AllScheduleTypeModels.Add(testType2);
            ScheduleTypeModel testType3 = new ScheduleTypeModel
            {
                ScheduleTypeId = Guid.NewGuid().ToString(),
                ScheduleTypeName = "学习",
                CreateTime = DateTime.Now,
                IsDelete = false,
                IsNew = false,
            };
            AllScheduleTypeModels.Add(testType3);
        }


        private void Init()
        {
            // Replaces the whole visible collection with non-deleted items in CreateTime order,
            // raising a change for the property.
            ScheduleTypeModels = new ObservableCollection<ScheduleTypeModel>(AllScheduleTypeModels.Where(t => !t.IsDelete).OrderBy(t => t.CreateTime));
        }

        #region Model

        private ObservableCollection<ScheduleTypeModel> _ScheduleTypeModels;
        /// <summary>
        /// 日程类型
        /// </summary>
        public ObservableCollection<ScheduleTypeModel> ScheduleTypeModels
        {
            get
            {
                return this._ScheduleTypeModels;
            }
            set
            {
                this._ScheduleTypeModels = value;
                OnPropertyChanged("ScheduleTypeModels");
            }
        }

        /// <summary>
        /// 用于存储原始数据
        /// </summary>
        List<ScheduleTypeModel> AllScheduleTypeModels;


        #endregion

        #region Command

        public ICommand AddNewTypeCommand { get; set; }
        /// <summary>
        /// Accepts only a non-blank string; any other argument type is ignored. Duplicate names are
        /// allowed.
        /// </summary>
        private void AddNewTypeCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is string)
            {
                var name = obj as string;
                if (string.IsNullOrWhiteSpace(name))
                {
                    return;
                }

                // CreateTime is left at its default DateTime.MinValue, so a later Init would sort
                // new items before the seeded ones.
                ScheduleTypeModel sVM = new ScheduleTypeModel
                {
                    IsDelete = false,
                    IsNew = true,
                    ScheduleTypeId = Guid.NewGuid().ToString(),
                    ScheduleTypeName = name,
                };

                // Added to both lists, so the new item also survives a rebuild by Init.
                AllScheduleTypeModels.Add(sVM);

                ScheduleTypeModels.Add(sVM);
            }



        }

        public ICommand DeleteTypeCommand { get; set; }
        /// <summary>
        /// The item stays in AllScheduleTypeModels with IsDelete set, so Init keeps it hidden;
        /// non-ScheduleTypeModel arguments are ignored.
        /// </summary>
        private void DeleteTypeCommandExecute(object obj)
        {
            var sVM = obj as ScheduleTypeModel;
            if (sVM != null)
            {
                sVM.IsDelete = true;
                ScheduleTypeModels.Remove(sVM);
            }
        }

        public ICommand CancelCommand { get; set; }
        private void CancelCommandExecute(object obj)
        {
        }

        public ICommand SaveCommand { get; set; }
        private void SaveCommandExecute(object obj)
        {
        }

        #endregion


    }
}
