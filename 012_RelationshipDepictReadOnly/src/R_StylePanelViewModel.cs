/*
 * Backs the style panel of the read-only relationship view by keeping two paged lists of style
 * models built from ThinkingMapStyleCache DTOs: person styles (DataEnum.人员) and text styles
 * (DataEnum.主题). Both lists are refilled when StyleListFreshEvent arrives on the message bus. They
 * grow in pages of ten through the load-more methods, and ShowLoadMore decides whether another
 * page may exist. Each converted model carries commands that call back into this view model to
 * rename, delete or set the default style. The default flags are recomputed from
 * PersonDefaultStyleId and TextDefaultStyleId after each change. Dispose drops the bus
 * subscription made in the constructor.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using EvroNix.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 样式栏ViewModel
    /// </summary>
    [RegisterViewModelUrl(typeof(R_StylePanelView))]
    public class R_StylePanelViewModel : HViewModelBase
    {

        /// <summary>
        /// The subscription is made before any DiagramId is known, and StyleListFresh ignores
        /// events until DiagramId is set. The lists start empty rather than null, so the default
        /// and load-more methods can enumerate them before the first refresh.
        /// </summary>
        public R_StylePanelViewModel()
        {
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            TextStyleList = new ObservableCollection<ThinkingMapStyleModel>();
        }

        #region 属性
        /// <summary>
        /// 当前显示的思维导图ID
        /// </summary>
        public string DiagramId { get; set; }

        private ObservableCollection<ContextMenuItem> _StyleContextMenu;

        public ObservableCollection<ContextMenuItem> StyleContextMenu
        {
            get { return _StyleContextMenu; }
            set
            {
                this._StyleContextMenu = value;
                base.OnPropertyChanged("StyleContextMenu");
            }
        }
        /// <summary>
        /// 数据类型
        /// </summary>
        public DataEnum StyleDataEnum { get; set; }
        /// <summary>
        /// 人员默认样式ID
        /// </summary>
        public string PersonDefaultStyleId { get; set; }
        /// <summary>
        /// 文本默认样式ID
        /// </summary>
        public string TextDefaultStyleId { get; set; }

        /// <summary>
        /// The refresh and load-more methods replace this list as a whole, and the setter notifies
        /// so bindings follow the new instance.
        /// </summary>
        private ObservableCollection<ThinkingMapStyleModel> _PersonStyleList;
        /// <summary>
        /// 人员样式集合
        /// </summary>
        public ObservableCollection<ThinkingMapStyleModel> PersonStyleList
        {
            get
            {
                return _PersonStyleList;
            }
            set
            {
                _PersonStyleList = value;
                OnPropertyChanged("PersonStyleList");
            }
        }
        private ObservableCollection<ThinkingMapStyleModel> _TextStyleList;
        /// <summary>
        /// 文本样式集合
        /// </summary>
        public ObservableCollection<ThinkingMapStyleModel> TextStyleList
        {
            get { return _TextStyleList; }
            set { _TextStyleList = value; OnPropertyChanged("TextStyleList"); }
        }

        /// <summary>
        /// Index of the last person style requested so far. The value 9 matches a first page of
        /// loadMoreCount items (indices 0 to 9), and StyleListFresh reloads up to this index so
        /// that pages already shown survive a refresh.
        /// </summary>
        private int pEndIndex = 9;
        /// <summary>
        /// Last text style index requested by TextStyleListFresh or TextStyleListLoadMore.
        /// </summary>
        private int tEndIndex = 9;
        private bool _IsPersonLoadMoreShow;
        /// <summary>
        /// 人员加载更多显示
        /// </summary>
        public bool IsPersonLoadMoreShow
        {
            get { return _IsPersonLoadMoreShow; }
            set { _IsPersonLoadMoreShow = value; OnPropertyChanged("IsPersonLoadMoreShow"); }
        }
        private bool _IsTextLoadMoreShow;
        /// <summary>
        /// 关系加载更多显示
        /// </summary>
        public bool IsTextLoadMoreShow
        {
            get { return _IsTextLoadMoreShow; }
            set { _IsTextLoadMoreShow = value; OnPropertyChanged("IsTextLoadMoreShow"); }
        }

        /// <summary>
        /// Page size for both load-more methods; a page spans count to count + loadMoreCount - 1,
        /// which ShowLoadMore treats as inclusive.
        /// </summary>
        private int loadMoreCount = 10;

        private ICommand _StyleApplyCommand;

        public ICommand StyleApplyCommand
        {
            get { return _StyleApplyCommand; }
            set { _StyleApplyCommand = value; OnPropertyChanged("StyleApplyCommand"); }
        }
        /// <summary>
        /// 修改名字
        /// </summary>
        public ICommand ModifyNameCommand { get; set; }

        #endregion

        #region 方法
        /// <summary>
        /// 重置人员默认样式ID
        /// </summary>
        /// <param name="personDefaultId"></param>
        public void SetPersonDefaultId(string personDefaultId)
        {
            // The id is stored first because SetPersonDefault reads it from the property.
            this.PersonDefaultStyleId = personDefaultId;
            SetPersonDefault();
        }
        /// <summary>
        /// 重置关系默认样式ID
        /// </summary>
        /// <param name="textDefaultIds"></param>
        public void SetTextDefaultId(string textDefaultIds)
        {
            // As with SetPersonDefaultId, the id is stored before the flags are recomputed.
            this.TextDefaultStyleId = textDefaultIds;
            SetTextDefault();
        }
        /// <summary>
        /// 重置样式默认
        /// </summary>
        public void SetPersonDefault()
        {
            // Example: with PersonDefaultStyleId empty, every system-preinstalled style is flagged
            // as default. With it set to "a", only the item whose Id is "a" is flagged, and all
            // others are cleared, preinstalled ones included.
            if (PersonStyleList != null)
            {
                foreach (var item in PersonStyleList)
                {
                    if (string.IsNullOrEmpty(this.PersonDefaultStyleId))
                    {
                        item.SetDefault(item.IsSystemPreinstall);
                        continue;
                    }
                    if (this.PersonDefaultStyleId == item.Id)
                    {
                        item.SetDefault(true);
                    }
                    else
                    {
                        item.SetDefault(false);
                    }
                }
            }
        }
        /// <summary>
        /// 设置文本默认
        /// </summary>
        public void SetTextDefault()
        {
            // Applies the same rule as SetPersonDefault to TextStyleList.
            foreach (var item in TextStyleList)
            {
                if (string.IsNullOrEmpty(this.TextDefaultStyleId))
                {
                    item.SetDefault(item.IsSystemPreinstall);
                    continue;
                }
                if (this.TextDefaultStyleId == item.Id)
                {
                    item.SetDefault(true);
                }
                else
                {
                    item.SetDefault(false);
                }
            }
        }
        /// <summary>
        /// 人员样式加载更多
        /// </summary>
        public void PersonStyleListLoadMore()
        {
            // The next page starts after pEndIndex rather than at the list size, so the diagram
            // default inserted at the front does not shift it. Example: 11 items with pEndIndex 9
            // gives count 10 and end 19.
            var count = Math.Min(PersonStyleList.Count, pEndIndex + 1);
            var end = count + loadMoreCount - 1;
            var added = new List<ThinkingMapStyleModel>();
            // The newly fetched models are also kept in added, and that collection is what
            // ShowLoadMore measures.
            foreach (var item in ThinkingMapStyleCache.Instance.GetStyleByIndex(count, end, DataEnum.人员))
            {
                var model = ThinkingMapStyleDtoToModel(item);
                PersonStyleList.Add(model);
                added.Add(model);
            }
            // The diagram default style is moved to the top: any copy already in the list is
            // removed and a fresh model is inserted at index 0, so it appears exactly once even if
            // its page has not been loaded yet.
            var persons = PersonStyleList.ToList();
            var defualt = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramId, DataEnum.人员);
            if (defualt != null)
            {
                var defualtModel = ThinkingMapStyleDtoToModel(defualt);
                persons.RemoveAll((t) =>
                {
                    return t.Id == defualtModel.Id;
                });
                persons.Insert(0, defualtModel);
            }
            // Assigning a new collection raises PropertyChanged so the bound list rebinds, and the
            // default flags are then recomputed on the new models.
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>(persons);
            SetPersonDefault();
            pEndIndex = end;
            // end - count is always loadMoreCount - 1 = 9. Load-more therefore stays visible only
            // if this page returned a full ten items (9 == 10 - 1); four items gives 9 != 3 and
            // hides it.
            ShowLoadMore(added, DataEnum.人员, end - count);
        }

        /// <summary>
        /// 关系样式加载更多
        /// </summary>
        public void TextStyleListLoadMore()
        {
            // Text pages start at the current list size, since nothing is ever inserted at the
            // front of this list.
            var count = TextStyleList.Count;
            var end = count + loadMoreCount - 1;
            foreach (var item in ThinkingMapStyleCache.Instance.GetStyleByIndex(count, end, DataEnum.主题))
            {
                TextStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            SetTextDefault();
            tEndIndex = end;
            // The whole list is passed together with end. Example: with 10 items already loaded,
            // end is 19, and the button stays only if the list reached 20 items.
            ShowLoadMore(TextStyleList, DataEnum.主题, end);
        }

        #region 修改样式
        /// <summary>
        /// 刷新样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void StyleListFresh(object sender, MessageEventArgs args)
        {
            // Events that arrive before a diagram is set are ignored.
            if (!string.IsNullOrEmpty(DiagramId))
            {
                // Person styles are reloaded up to pEndIndex, so the number of pages shown is
                // kept; text styles are reloaded from index 0 to 30.
                PersonStyleListFresh(0, pEndIndex);
                TextStyleListFresh(0, 30);
            }
        }

        /// <summary>
        /// 人员样式集合刷新
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void PersonStyleListFresh(int startIndex, int endIndex)
        {
            // A new collection is created rather than cleared, so the setter notifies the view.
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            foreach (var item in ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.人员))
            {
                PersonStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            // Unlike PersonStyleListLoadMore, this refresh does not move the diagram default style
            // to the front.
            SetPersonDefault();
            pEndIndex = endIndex;
            // endIndex is the last requested index, so the list must hold endIndex + 1 items for
            // load-more to stay visible.
            ShowLoadMore(PersonStyleList, DataEnum.人员, endIndex);
        }

        /// <summary>
        /// 文本样式集合刷新
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void TextStyleListFresh(int startIndex, int endIndex)
        {
            // SetTextDefault is not called here, because the default flag for text styles is set
            // during conversion in ThinkingMapStyleDtoToModel.
            TextStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            foreach (var item in ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.主题))
            {
                TextStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            tEndIndex = endIndex;
            ShowLoadMore(TextStyleList, DataEnum.主题, endIndex);
        }
        #endregion
        /// <summary>
        /// 显示加载更多
        /// </summary>
        /// <param name="models">数据集合</param>
        /// <param name="dataEnum">数据类型</param>
        /// <param name="endIndex">上一页最后数据所在下标</param>
        private void ShowLoadMore(IEnumerable<ThinkingMapStyleModel> models, DataEnum dataEnum, int endIndex)
        {
            // A flag is shown only when the last page came back full, meaning endIndex equals the
            // last index of models. Other DataEnum values leave both flags unchanged.
            switch (dataEnum)
            {
                case DataEnum.主题:
                    if (endIndex == models.Count() - 1)
                    {
                        IsTextLoadMoreShow = true;
                    }
                    else
                    {
                        IsTextLoadMoreShow = false;
                    }
                    break;
                case DataEnum.人员:
                    if (endIndex == models.Count() - 1)
                    {
                        IsPersonLoadMoreShow = true;
                    }
                    else
                    {
                        IsPersonLoadMoreShow = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 修改样式名字
        /// </summary>
        /// <param name="obj">样式</param>
        private void ModifyNameCommandExecute(object obj)
        {
            // Makes only the chosen style's name editable across both lists, matching by Id, and
            // locks every other name. An argument that is not a ThinkingMapStyleModel changes
            // nothing.
            if (obj is ThinkingMapStyleModel style)
            {
                foreach (var item in PersonStyleList)
                {
                    if (style.Id == item.Id)
                    {
                        item.IsNameReadOnly = false;
                    }
                    else
                    {
                        item.IsNameReadOnly = true;
                    }
                }
                foreach (var item in TextStyleList)
                {
                    if (style.Id == item.Id)
                    {
                        item.IsNameReadOnly = false;
                    }
                    else
                    {
                        item.IsNameReadOnly = true;
                    }
                }
            }
        }
        /// <summary>
        /// 删除样式
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteStyleCommandExecute(object obj)
        {
            // Nothing happens without a style or without a current diagram.
            if (obj == null)
            {
                return;
            }
            else if (string.IsNullOrEmpty(DiagramId))
            {
                return;
            }
            var style = obj as ThinkingMapStyleModel;
            try
            {
                // Only the cache entry is deleted here; this method does not change either list.
                ThinkingMapStyleCache.Instance.Delete(style.Id);
            }
            catch (System.Exception e)
            {
                // MiverioException carries a message meant for the user. Any other error shows a
                // generic text. Both kinds are logged.
                if (e is MiverioException)
                {
                    ExceptionHelper.Show(e, e.Message);
                }
                else
                {
                    ExceptionHelper.Show(e, "删除风格失败");
                }
                ExceptionHelper.CatchAndLog(e);
            }
        }
        /// <summary>
        /// 设置默认样式
        /// </summary>
        /// <param name="obj"></param>
        private void SetDefaultStyleCmmandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            else if (string.IsNullOrEmpty(DiagramId))
            {
                return;
            }
            var style = obj as ThinkingMapStyleModel;
            try
            {
                // The default is stored first, and the local flags are updated only if that call
                // succeeds, so a failure leaves the panel showing the old default.
                StyleRuleManager.Instance.SetDefualtStyleData(DiagramId, style.Id);
                // StyleType decides which list's default id is replaced; other types change only
                // the stored data.
                switch (style.StyleType)
                {
                    case DataEnum.主题:
                        SetTextDefaultId(style.Id);
                        break;
                    case DataEnum.人员:
                        SetPersonDefaultId(style.Id);
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception e)
            {
                // MiverioException carries a message meant for the user. Any other error shows a
                // generic text. Both kinds are logged.
                if (e is MiverioException)
                {
                    ExceptionHelper.Show(e, e.Message);
                }
                else
                {
                    ExceptionHelper.Show(e, "设置默认风格失败");
                }
                ExceptionHelper.CatchAndLog(e);
            }
        }
        /// <summary>
        /// 样式Dto转Model
        /// </summary>
        /// <param name="dto">样式Dto</param>
        /// <returns></returns>
        private ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            // Each model gets its own DelegateCommands pointing back at this view model, which is
            // how an item's actions reach the handlers above.
            var thinkStyel = new ThinkingMapStyleModel
            {
                Id = dto.Id,
                ApplyTime = dto.ApplyTime,
                CreateTime = dto.CreateTime,
                Sort = dto.Sort,
                Ico = dto.Ico,
                IsSystemPreinstall = dto.IsSystemPreinstall,
                Name = dto.Name,
                ModifyTime = dto.ModifyTime,
                StyleType = (DataEnum)dto.StyleType,
                SetDefaultStyleCommand = new DelegateCommand(SetDefaultStyleCmmandExecute),
                DeleteStyleCommand = new DelegateCommand(DeleteStyleCommandExecute),
                ModifyNameCommand = new DelegateCommand(ModifyNameCommandExecute)
            };

            // Only the node styles of the first-level node are copied for display. First throws if
            // styleContent has no node of that level.
            var styleContent = StyleRuleManager.Instance.GetStyleData(dto);
            if (styleContent != null)
            {
                foreach (var item in styleContent.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles)
                {
                    thinkStyel.Styles.Add(item);
                }
            }
            // Text styles get a TextInfoModel whose subject text is the style name, and their
            // default flag is set here by the same rule as SetTextDefault. Person styles are
            // flagged later by SetPersonDefault.
            if (thinkStyel.StyleType == DataEnum.主题)
            {
                thinkStyel.ObjectSource = new TextInfoModel
                {
                    SubjectText = thinkStyel.Name
                };
                if (string.IsNullOrEmpty(TextDefaultStyleId))
                {
                    thinkStyel.SetDefault(thinkStyel.IsSystemPreinstall);
                }
                else if (TextDefaultStyleId == thinkStyel.Id)
                {
                    thinkStyel.SetDefault(true);
                }
            }
            return thinkStyel;
        }
        #endregion

        /// <summary>
        /// Undoes the constructor's subscription to StyleListFreshEvent.
        /// </summary>
        public void Dispose()
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
        }
    }
}
