/*
 * Holds one lazily built list of styles behind a lock. Built-in styles from StyleRuleManager are
 * merged with those from the data service, and a saved copy replaces a built-in style with the
 * same id. Adds and deletes go to the service first, when there is one, then to the list, and then
 * StyleListFreshEvent is published. Per-diagram defaults are kept under "diagramId|styleType" keys
 * and filled from the service on a miss. A diagram without a usable default gets the first system
 * style of that type. The service is resolved anew on every access, so a null ProxyFactory simply
 * skips persistence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 风格缓存：程序自带的系统风格加上本地数据服务里保存的自定义风格，以及各图的默认风格。
    /// 没有本地数据服务（ProxyFactory 未设置）时只在内存中保存。
    /// </summary>
    public class ThinkingMapStyleCache
    {
        /// <summary>
        /// This is a lazy singleton, created once on first access to Instance.
        /// </summary>
        private static readonly Lazy<ThinkingMapStyleCache> instance = new Lazy<ThinkingMapStyleCache>(() => new ThinkingMapStyleCache());
        /// <summary>
        /// The gate guards both styles and diagramDefaults. The Styles getter locks it again while
        /// callers already hold it, which works because Monitor locks are reentrant on the same
        /// thread.
        /// </summary>
        private readonly object gate = new object();
        private List<ThinkingMapStyleDto> styles;
        private readonly Dictionary<string, string> diagramDefaults = new Dictionary<string, string>();

        public static ThinkingMapStyleCache Instance => instance.Value;

        private static IThinkingMapStyle Service => SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();

        private List<ThinkingMapStyleDto> Styles
        {
            get
            {
                lock (gate)
                {
                    if (styles == null)
                    {
                        // For example, built-in ids A and B plus saved styles B' (id B) and C give
                        // the list A, B', C.
                        List<ThinkingMapStyleDto> list = StyleRuleManager.Instance.CreateSystemStyles();
                        // With no service, or a service that returns null, the list holds only the
                        // built-in styles.
                        List<ThinkingMapStyleDto> saved = Service?.GetAllStyles() ?? new List<ThinkingMapStyleDto>();
                        list.RemoveAll(s => saved.Any(t => t.Id == s.Id));
                        list.AddRange(saved);
                        styles = list;
                    }
                    return styles;
                }
            }
        }

        /// <summary>
        /// 某类风格按显示顺序：系统风格在前，其后自定义风格，各自按 Sort、创建时间排
        /// </summary>
        private IEnumerable<ThinkingMapStyleDto> Ordered(DataEnum dataEnum)
        {
            List<ThinkingMapStyleDto> list;
            lock (gate)
            {
                // Hidden styles are excluded. The filtered snapshot is taken under the lock, so
                // the sorting below does not enumerate the shared list.
                list = Styles.Where(s => s.StyleType == (int)dataEnum && !s.IsHide).ToList();
            }
            // Ordering by a bool descending puts true, the system styles, first.
            return list.OrderByDescending(s => s.IsSystemPreinstall).ThenBy(s => s.Sort).ThenBy(s => s.CreateTime);
        }

        /// <summary>
        /// 保存新风格，并通知风格列表刷新
        /// </summary>
        public void AddStyle(ThinkingMapStyleDto dto)
        {
            // If the service save throws, the in-memory list and listeners are left unchanged.
            Service?.SaveStyle(dto);
            lock (gate)
            {
                // Removing the same id first turns AddStyle into an upsert, so re-saving a style
                // replaces it instead of duplicating it.
                Styles.RemoveAll(s => s.Id == dto.Id);
                Styles.Add(dto);
            }
            MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, this, new MessageEventArgs { Argument = dto });
        }

        /// <summary>
        /// 删除自定义风格；系统风格不能删除
        /// </summary>
        public void Delete(string id)
        {
            // An empty or unknown id returns quietly without touching the service.
            ThinkingMapStyleDto style = GetStyleById(id);
            if (style == null)
            {
                return;
            }
            if (style.IsSystemPreinstall)
            {
                throw new MiverioException("系统风格不能删除");
            }
            Service?.DeleteStyle(id);
            lock (gate)
            {
                Styles.Remove(style);
                // The matching keys are collected with ToList before removal, so the dictionary is
                // not changed while being enumerated. Once removed, GetStyleById returns null for
                // the deleted id and GetDiagramDefaultStyle falls back to the first system style.
                foreach (var key in diagramDefaults.Where(d => d.Value == id).Select(d => d.Key).ToList())
                {
                    diagramDefaults.Remove(key);
                }
            }
            MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, this, new MessageEventArgs { Argument = id });
        }

        public ThinkingMapStyleDto GetStyleById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            lock (gate)
            {
                return Styles.FirstOrDefault(s => s.Id == id);
            }
        }

        /// <summary>
        /// 第 startIndex 到 endIndex 个（含）风格
        /// </summary>
        public List<ThinkingMapStyleDto> GetStyleByIndex(int startIndex, int endIndex, DataEnum dataEnum)
        {
            // Indexes are zero-based and inclusive over the visible ordered list, system styles
            // first. For example, 0 to 9 gives up to ten items, 10 to 19 the next ten, and a range
            // past the end gives fewer or none.
            if (endIndex < startIndex)
            {
                return new List<ThinkingMapStyleDto>();
            }
            return Ordered(dataEnum).Skip(startIndex).Take(endIndex - startIndex + 1).ToList();
        }

        /// <summary>
        /// 系统风格
        /// </summary>
        public List<ThinkingMapStyleDto> GetDefaultStyles(DataEnum dataEnum)
        {
            lock (gate)
            {
                // Only Sort orders these, since every entry is a system style.
                return Styles.Where(s => s.StyleType == (int)dataEnum && s.IsSystemPreinstall).OrderBy(s => s.Sort).ToList();
            }
        }

        /// <summary>
        /// 系统（isSystem 为 true）或自定义风格的个数
        /// </summary>
        public int GetCustomCount(DataEnum dataEnum, bool isSystem)
        {
            // Counts only visible styles of the type because it goes through Ordered; CreateDto
            // uses the custom count to number new styles.
            return Ordered(dataEnum).Count(s => s.IsSystemPreinstall == isSystem);
        }

        /// <summary>
        /// 设置图的默认风格（按风格的类型分别记）
        /// </summary>
        public void SetDiagramDefaultStyle(string diagramId, string styleId)
        {
            // An unknown style or an empty diagram id is ignored. Keying by style type lets one
            // diagram hold a separate default for each type.
            ThinkingMapStyleDto style = GetStyleById(styleId);
            if (style == null || string.IsNullOrEmpty(diagramId))
            {
                return;
            }
            Service?.SetDiagramDefaultStyle(diagramId, style.StyleType, style.Id);
            lock (gate)
            {
                diagramDefaults[diagramId + "|" + style.StyleType] = style.Id;
            }
        }

        /// <summary>
        /// 图的默认风格；图没有设置或设置的风格已不存在时为该类的第一个系统风格
        /// </summary>
        public ThinkingMapStyleDto GetDiagramDefaultStyle(string diagramId, DataEnum dataEnum)
        {
            // Memory is checked first, then the service. A service answer is cached, but a null
            // answer is not, so it is asked again on the next call. An empty diagram id skips both
            // and goes straight to the fallback.
            string styleId = null;
            if (!string.IsNullOrEmpty(diagramId))
            {
                string key = diagramId + "|" + (int)dataEnum;
                lock (gate)
                {
                    diagramDefaults.TryGetValue(key, out styleId);
                }
                if (styleId == null)
                {
                    styleId = Service?.GetDiagramDefaultStyle(diagramId, (int)dataEnum);
                    if (styleId != null)
                    {
                        lock (gate)
                        {
                            diagramDefaults[key] = styleId;
                        }
                    }
                }
            }
            // The stored id can point to a style that no longer exists; GetStyleById then returns
            // null and the first system style of the type is used instead.
            return GetStyleById(styleId) ?? GetDefaultStyles(dataEnum).FirstOrDefault();
        }

        /// <summary>
        /// 图的默认人员、文本风格
        /// </summary>
        public DiagramDefaultStyleRelationModel GetDiagramDefaultStyleRelation(string diagramId)
        {
            // Each Id is null when neither a stored default nor a system style of that type
            // exists.
            return new DiagramDefaultStyleRelationModel
            {
                DiagramId = diagramId,
                DefaultPersonId = GetDiagramDefaultStyle(diagramId, DataEnum.人员)?.Id,
                DefaultTextId = GetDiagramDefaultStyle(diagramId, DataEnum.主题)?.Id
            };
        }
    }
}
