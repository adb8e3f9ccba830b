/*
 * Turns the JSON stored in a style DTO into a StyleContentModel and back, builds new custom style
 * DTOs from per-level node and link style dictionaries, and applies a diagram's default theme
 * style to nodes and links. Both reading and copying keep only the keys registered in StyleTypes.
 * Values are deep-copied through CopyValue, so stored styles and live nodes do not share mutable
 * style objects. Default styling asks ThinkingMapStyleCache for the diagram's theme style and
 * re-parses its JSON on every call. CreateSystemStyles supplies the built-in styles that the cache
 * merges with saved ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Miverio.IA.Client.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 风格规则：风格数据（StyleContentModel 的 JSON）与节点、连接线样式之间的转换，
    /// 以及按图的默认风格给新节点、新连线上样式。
    /// </summary>
    public class StyleRuleManager
    {
        /// <summary>
        /// This is a lazy singleton built on first access to Instance; Lazy's default mode builds
        /// it once even under concurrent first access.
        /// </summary>
        private static readonly Lazy<StyleRuleManager> instance = new Lazy<StyleRuleManager>(() => new StyleRuleManager());

        /// <summary>
        /// 风格数据里各样式键对应的类型；其他键不保存。
        /// </summary>
        private static readonly Dictionary<string, Type> StyleTypes = new Dictionary<string, Type>
        {
            { Constant.FontKey, typeof(Font) },
            { Constant.AppearanceKey, typeof(Appearance) },
            { Constant.OutlineKey, typeof(Outline) },
            { Constant.ImgDynamicLayoutKey, typeof(ImgDynamicLayoutModel) },
            { Constant.ZIndexKey, typeof(int) },
            { Constant.DisplayItemKey, typeof(List<CustomDisplayItem>) },
            { Constant.LineStylesKey, typeof(LineStyles) },
            { Constant.DiagramStylesKey, typeof(StyleDiagramModel) },
        };

        public static StyleRuleManager Instance => instance.Value;

        #region 风格数据
        /// <summary>
        /// 解析风格数据：样式按键还原成各自的类型；dto 或数据为空时返回 null。
        /// </summary>
        public StyleContentModel GetStyleData(ThinkingMapStyleDto dto)
        {
            // Callers such as GetLevelStyle treat null as "no default style", so a diagram without
            // a usable style gets only the fallback defaults.
            if (dto == null || string.IsNullOrEmpty(dto.StyleData))
            {
                return null;
            }
            // JObject.Parse throws on malformed JSON or on a root that is not an object. The
            // exception is not caught here.
            JObject data = JObject.Parse(dto.StyleData);
            // StyleDiagram is only read when the property is a JSON object; a missing or null
            // value leaves it null.
            StyleContentModel content = new StyleContentModel
            {
                StyleDiagram = data["StyleDiagram"]?.Type == JTokenType.Object ? data["StyleDiagram"].ToObject<StyleDiagramModel>() : null
            };
            // A missing or non-array StyleNodes gives no levels, and non-object array entries are
            // skipped.
            foreach (JObject node in (data["StyleNodes"] as JArray ?? new JArray()).OfType<JObject>())
            {
                StyleNodeModel model = new StyleNodeModel { Level = node["Level"].ToObject<NodeLevelEnum>() };
                ReadStyles(node["NodeStyles"] as JObject, model.NodeStyles);
                ReadStyles(node["LinkStyles"] as JObject, model.LinkStyles);
                content.StyleNodes.Add(model);
            }
            return content;
        }

        /// <summary>
        /// Copies each known key from the JSON section into target, converted to the type
        /// registered for it; for example ZIndex becomes an int. Unknown keys and JSON nulls are
        /// dropped, and a null section leaves target untouched.
        /// </summary>
        private static void ReadStyles(JObject source, IDictionary<string, object> target)
        {
            if (source == null)
            {
                return;
            }
            foreach (var property in source.Properties())
            {
                Type type;
                if (StyleTypes.TryGetValue(property.Name, out type) && property.Value.Type != JTokenType.Null)
                {
                    target[property.Name] = property.Value.ToObject(type);
                }
            }
        }

        /// <summary>
        /// 只取已知的样式键，值做深复制，保存的风格不与节点共用样式对象。
        /// </summary>
        private static Dictionary<string, object> CopyStyles(IEnumerable<KeyValuePair<string, object>> styles)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // A null source still yields an empty dictionary, so every saved level has non-null
            // NodeStyles and LinkStyles.
            if (styles == null)
            {
                return result;
            }
            foreach (var item in styles)
            {
                // This mirrors ReadStyles: unregistered keys and null values never reach the saved
                // JSON.
                if (StyleTypes.ContainsKey(item.Key) && item.Value != null)
                {
                    result[item.Key] = CopyValue(item.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// ICopyModel values come back as their deep copies, and display-item lists are rebuilt
        /// item by item. Anything else, such as the boxed ZIndex int, is returned as the same
        /// object.
        /// </summary>
        private static object CopyValue(object value)
        {
            if (value is ICopyModel copy)
            {
                return copy.GetDeepCopyData();
            }
            if (value is List<CustomDisplayItem> items)
            {
                return items.Select(i => i.GetDeepCopyData() as CustomDisplayItem).ToList();
            }
            return value;
        }

        private static ThinkingMapStyleDto CreateDto(StyleContentModel content, DataEnum dataEnum, string name)
        {
            // Each call gets a new Guid. Sort is the current count of visible custom styles of
            // that type plus one; for example, with three custom theme styles the new one gets
            // Sort 4, placing it after them.
            return new ThinkingMapStyleDto
            {
                Id = Guid.NewGuid().ToString(),
                Name = name,
                StyleType = (int)dataEnum,
                Sort = ThinkingMapStyleCache.Instance.GetCustomCount(dataEnum, false) + 1,
                IsSystemPreinstall = false,
                StyleData = JsonConvert.SerializeObject(content),
                CreateTime = DateTime.Now
            };
        }

        private static StyleContentModel CreateContent(Dictionary<int, ObjectStyleModel> dic)
        {
            StyleContentModel content = new StyleContentModel();
            // Levels are written in ascending key order, and each int key is cast straight to
            // NodeLevelEnum. Node and line styles are filtered and deep-copied through CopyStyles.
            foreach (var item in dic.OrderBy(t => t.Key))
            {
                content.StyleNodes.Add(new StyleNodeModel
                {
                    Level = (NodeLevelEnum)item.Key,
                    NodeStyles = CopyStyles(item.Value.nodeStyles),
                    LinkStyles = CopyStyles(item.Value.lineStyles)
                });
            }
            return content;
        }

        /// <summary>
        /// 由整张图各级节点的样式生成风格（保存风格）；画布样式取自 diagramStyles 的 DiagramStyles 项。
        /// </summary>
        public ThinkingMapStyleDto CreateDefaultStyleData(Dictionary<int, ObjectStyleModel> dic, ObservableDictionary<string, object> diagramStyles, DataEnum dataEnum)
        {
            StyleContentModel content = CreateContent(dic);
            // A null diagramStyles leaves StyleDiagram null. The canvas style object is serialized
            // into StyleData inside CreateDto right away, so later edits to it do not change the
            // saved JSON.
            content.StyleDiagram = diagramStyles?[Constant.DiagramStylesKey] as StyleDiagramModel;
            // The number in the generated name uses the same count as Sort in CreateDto; with two
            // custom styles of this type, the result is "自定义风格3" with Sort 3.
            return CreateDto(content, dataEnum, "自定义风格" + (ThinkingMapStyleCache.Instance.GetCustomCount(dataEnum, false) + 1));
        }

        /// <summary>
        /// 由选中节点的样式生成主题风格，以节点文字为名。
        /// </summary>
        public ThinkingMapStyleDto CreateStyleData(Dictionary<int, ObjectStyleModel> dic, OrgTeamViewModel selectedItem)
        {
            // The node's subject text becomes the name. If the node is null, its content is not a
            // TextInfoModel, or the text is blank, the name falls back to the numbered custom name
            // for theme styles.
            string name = (selectedItem?.Content as TextInfoModel)?.SubjectText;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = "自定义风格" + (ThinkingMapStyleCache.Instance.GetCustomCount(DataEnum.主题, false) + 1);
            }
            return CreateDto(CreateContent(dic), DataEnum.主题, name);
        }

        /// <summary>
        /// 设为图的默认风格，并通知编辑器刷新默认风格。
        /// </summary>
        public void SetDefualtStyleData(string diagramId, string styleId)
        {
            // An unknown style id throws before anything is recorded or published. Otherwise the
            // default is recorded in the cache, then StyleDefaultFreshEvent carries the diagram
            // id.
            if (ThinkingMapStyleCache.Instance.GetStyleById(styleId) == null)
            {
                throw new Miverio.IA.Infrastructure.Core.Exceptions.MiverioException("风格不存在");
            }
            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(diagramId, styleId);
            MessageEventBus.Instance.Publish(MessageTokens.StyleDefaultFreshEvent, this, new MessageEventArgs { Argument = diagramId });
        }
        #endregion

        #region 默认样式
        /// <summary>
        /// Picks the level entry from the diagram's default theme style, falling back to the Normal
        /// level. For example, a style without a First entry styles first-level nodes like Normal
        /// ones, and a style without either gives null.
        /// </summary>
        private StyleNodeModel GetLevelStyle(string diagramId, NodeLevelEnum level)
        {
            var content = GetStyleData(ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(diagramId, DataEnum.主题));
            if (content == null)
            {
                return null;
            }
            return content.StyleNodes.FirstOrDefault(t => t.Level == level)
                ?? content.StyleNodes.FirstOrDefault(t => t.Level == NodeLevelEnum.Normal);
        }

        /// <summary>
        /// 按图的默认主题风格给节点上样式（节点所在级别的样式）。节点已有的图标宽度保留。
        /// </summary>
        public void SetDefaultNodeStyle(OrgTeamViewModel node, string diagramId)
        {
            if (node == null)
            {
                return;
            }
            StyleNodeModel style = GetLevelStyle(diagramId, node.Level);
            // The icon width is read before the loop because the copied Appearance replaces the
            // node's object and would lose the width.
            double oldIconWidth = (node.Styles[Constant.AppearanceKey] as Appearance)?.IconWidth ?? 0;
            if (style != null)
            {
                // Only keys present in the level style are replaced, each with a fresh copy; other
                // keys on the node keep their current values.
                foreach (var item in style.NodeStyles)
                {
                    node.Styles[item.Key] = CopyValue(item.Value);
                }
            }
            // These defaults make sure Font, Appearance and ZIndex exist even when the diagram has
            // no default style or the level omits them. An Outline is only added for outline
            // nodes.
            if (node.Styles[Constant.FontKey] == null)
            {
                node.Styles[Constant.FontKey] = new Font();
            }
            if (node.Styles[Constant.AppearanceKey] == null)
            {
                node.Styles[Constant.AppearanceKey] = new Appearance();
            }
            if (node.Styles[Constant.ZIndexKey] == null)
            {
                node.Styles[Constant.ZIndexKey] = 0;
            }
            if (node is OutlineViewModel && node.Styles[Constant.OutlineKey] == null)
            {
                node.Styles[Constant.OutlineKey] = new Outline();
            }
            // A zero or NaN width means there was nothing worth keeping; for example, a node whose
            // old width was 120 gets 120 back after the style's Appearance replaced it.
            if (oldIconWidth != 0 && !double.IsNaN(oldIconWidth))
            {
                (node.Styles[Constant.AppearanceKey] as Appearance).IconWidth = oldIconWidth;
            }
            // Refresh runs once, after every key has been set.
            node.RefurbishStyle();
        }

        /// <summary>
        /// 按图的默认主题风格给连接线上样式（起点节点所在级别的线样式）。
        /// </summary>
        public void SetDefaultLineStyle(Link link, string diagramId)
        {
            if (link == null)
            {
                return;
            }
            object lineStyle = null;
            // The level comes from link.Level. With no level style or no line key, lineStyle stays
            // null and the link gets a fresh LineStyles instead.
            GetLevelStyle(diagramId, link.Level)?.LinkStyles.TryGetValue(Constant.LineStylesKey, out lineStyle);
            link.Styles[Constant.LineStylesKey] = lineStyle == null ? new LineStyles() : CopyValue(lineStyle);
            link.RefurbishStyle();
        }
        #endregion

        #region 系统风格
        /// <summary>
        /// 程序自带的主题风格：中心主题深色底白字，一级节点浅色底，其余为无底色文字。
        /// </summary>
        internal List<ThinkingMapStyleDto> CreateSystemStyles()
        {
            // The ids are fixed, so the cache can recognise a saved style with the same id and let
            // it replace the built-in one. Sort values 1 and 2 set their display order.
            return new List<ThinkingMapStyleDto>
            {
                CreateSystemStyle("b9c0d8e4-0d39-4c55-9a0e-2f0c6c0d1a01", "经典蓝", 1, Color.FromRgb(0x2F, 0x6B, 0xD8), Color.FromRgb(0xE8, 0xF0, 0xFD), Color.FromRgb(0x7F, 0xA7, 0xE8)),
                CreateSystemStyle("b9c0d8e4-0d39-4c55-9a0e-2f0c6c0d1a02", "沉稳灰", 2, Color.FromRgb(0x44, 0x4A, 0x55), Color.FromRgb(0xEE, 0xEF, 0xF1), Color.FromRgb(0x9A, 0xA0, 0xA8)),
            };
        }

        /// <summary>
        /// Builds a five-level theme from three colors: main, light and line. Root is 18-point bold
        /// white text on main with a border whose HasColor is false, with thickness 0. First and
        /// Freedom use a light fill with a main border of 1, and Normal has a transparent,
        /// uncolored fill. Outline uses a white fill plus an Outline stroke in the line color. Line
        /// thickness is 3 for Root, 2 for First, and 1 for the others, and the canvas is white with
        /// a TreeRight layout.
        /// </summary>
        private ThinkingMapStyleDto CreateSystemStyle(string id, string name, int sort, Color main, Color light, Color line)
        {
            StyleContentModel content = new StyleContentModel
            {
                StyleDiagram = new StyleDiagramModel
                {
                    BackgroundColor = Colors.White,
                    HBackgroundColor = new StyleColorModel(Colors.White),
                    TreeLayoutTypeEnum = (int)Telerik.Windows.Diagrams.Core.TreeLayoutType.TreeRight
                }
            };
            content.StyleNodes.Add(CreateLevelStyle(NodeLevelEnum.Root, 18, FontWeights.Bold, Colors.White, new StyleColorModel(main), new StyleColorModel(main, false), 0, line, 3));
            content.StyleNodes.Add(CreateLevelStyle(NodeLevelEnum.First, 14, FontWeights.Normal, Colors.Black, new StyleColorModel(light), new StyleColorModel(main), 1, line, 2));
            content.StyleNodes.Add(CreateLevelStyle(NodeLevelEnum.Normal, 12, FontWeights.Normal, Colors.Black, new StyleColorModel(Colors.Transparent, false), new StyleColorModel(line, false), 0, line, 1));
            content.StyleNodes.Add(CreateLevelStyle(NodeLevelEnum.Freedom, 12, FontWeights.Normal, Colors.Black, new StyleColorModel(light), new StyleColorModel(main), 1, line, 1));
            StyleNodeModel outline = CreateLevelStyle(NodeLevelEnum.Outline, 12, FontWeights.Normal, Colors.Black, new StyleColorModel(Colors.White), new StyleColorModel(main), 1, line, 1);
            outline.NodeStyles[Constant.OutlineKey] = new Outline { HStroke = new StyleColorModel(line) };
            content.StyleNodes.Add(outline);
            // IsSystemPreinstall makes the cache list these first and refuse to delete them. A
            // fixed CreateTime means each call produces identical data for the same id.
            return new ThinkingMapStyleDto
            {
                Id = id,
                Name = name,
                StyleType = (int)DataEnum.主题,
                Sort = sort,
                IsSystemPreinstall = true,
                StyleData = JsonConvert.SerializeObject(content),
                CreateTime = new DateTime(2020, 1, 1)
            };
        }

        /// <summary>
        /// Every level gets ZIndex 0, and its LinkStyles holds only the line style key.
        /// </summary>
        private static StyleNodeModel CreateLevelStyle(NodeLevelEnum level, double fontSize, FontWeight weight, Color foreground, StyleColorModel background, StyleColorModel stroke, int thickness, Color line, double lineThickness)
        {
            StyleNodeModel model = new StyleNodeModel { Level = level };
            model.NodeStyles[Constant.FontKey] = new Font { FontSize = fontSize, FontWeight = weight, HForeground = new StyleColorModel(foreground) };
            model.NodeStyles[Constant.AppearanceKey] = new Appearance { HIconBackground = background, HIconStroke = stroke, IconThickness = thickness };
            model.NodeStyles[Constant.ZIndexKey] = 0;
            model.LinkStyles[Constant.LineStylesKey] = new LineStyles { HStroke = new StyleColorModel(line), StrokeThickness = lineThickness };
            return model;
        }
        #endregion
    }
}
