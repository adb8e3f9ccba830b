/*
 * Turns XMind sheet JSON into a flat list of XMindNode records, giving one root entry per sheet
 * followed by the descendant objects that carry a string id. The public XMindNode method
 * deserializes the sheets and hands each root topic's children JSON to the instance GetXMindNode.
 * That method drives the static recursive walker with a callback. Before descending into each
 * array item, the walker records the array's property name and a parent in three static fields.
 * The callback reads those fields to set each node's type and parent, so all instances and calls
 * share that state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace Miverio.XMindAPI
{
    class ZoneXMindAPI
    {
        #region List<XMindNode>
        /// <summary>
        /// Returns null for null or empty input. Otherwise each sheet's root entry is immediately
        /// followed by that sheet's descendants, so output order follows sheet order.
        /// </summary>
        public List<XMindNode> XMindNode(string jsonData)
        {
            try
            {
                if (string.IsNullOrEmpty(jsonData))
                {
                    return null;
                }

                List<XMindNode> res = new List<XMindNode>();
                XMindBase[] xMindData = null;
                try
                {
                    xMindData = JsonConvert.DeserializeObject<XMindBase[]>(jsonData);
                }
                catch
                {
                    var settings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.None,
                        MaxDepth = 512
                    };
                    // The retry turns off type-name handling and allows nesting up to 512 levels;
                    // a second failure propagates to the caller.
                    xMindData = JsonConvert.DeserializeObject<XMindBase[]>(jsonData, settings);
                }

                foreach (XMindBase xmind in xMindData)
                {
                    XMindNode nodeRoot = new XMindNode();
                    nodeRoot.ParentID = null;
                    nodeRoot.ParentName = null;
                    nodeRoot.SheetID = xmind.ID;
                    nodeRoot.SheetName = xmind.Title;
                    nodeRoot.ID = xmind.RootTopic.ID;
                    nodeRoot.Name = xmind.RootTopic.Title;
                    nodeRoot.Type = "root";
                    res.Add(nodeRoot);//将根节点加入到List<T>

                    //取節點
                    List<XMindNode> xmindNodes = GetXMindNode(xmind.ID, xmind.Title, xmind.RootTopic.ID, xmind.RootTopic.Title, xmind.RootTopic.children?.ToString() ?? "{}");
                    // Children arrive as an untyped object, so they are re-serialized to text and
                    // parsed again; missing children become "{}", which yields no descendants.
                    res = res.Concat(xmindNodes).ToList();
                }

                return res;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region private List<XMindNode> GetXMindNode(string json)
        /// <summary>
        /// The sheet id and name are stamped on every node, and the root topic is the parent
        /// whenever the walker has no parent recorded.
        /// </summary>
        private List<XMindNode> GetXMindNode(string sheetID, string sheetName, string nodeID, string nodeName, string json)
        {
            List<XMindNode> xMindNodes = new List<XMindNode>();
            JToken jsonData = JToken.Parse(json);
            //取节点
            GetXMindNode(jsonData, node =>
            {
                // Objects without a string id produce no node, but the walker still descends into
                // them.
                if (node["id"] != null && node["id"].Type == JTokenType.String)
                {
                    bool isItemTag = true;
                    XMindNode xMindNode = new XMindNode();
                    xMindNode.ID = node["id"].ToString();
                    // This is the name of the array property the walker most recently entered,
                    // such as "attached", because the walker sets it before the callback runs for
                    // the item.
                    xMindNode.Type = _type;
                    #region
                    if (_type == "summaries")
                    {
                        xMindNode.Name = node["range"] == null ? string.Empty : node["range"].ToString();
                    }
                    else if (node["properties"] != null && ((JProperty)node.Parent).Name == "style")
                    {
                        // Style objects that carry properties are dropped, but their nested
                        // objects are still visited.
                        isItemTag = false;
                    }
                    else
                    {
                        xMindNode.Name = node["title"] == null ? string.Empty : node["title"].ToString();
                    }
                    #endregion
                    #region
                    // An empty recorded parent happens for top-level items, whose ancestor path
                    // ends at the parsed children object, so the sheet root is used instead.
                    if (!string.IsNullOrEmpty(_parentID))
                    {
                        xMindNode.ParentID = _parentID;
                        xMindNode.ParentName = _parentName;
                    }
                    else
                    {
                        xMindNode.ParentID = nodeID;
                        xMindNode.ParentName = nodeName;
                    }

                    // Detached items get empty parents whatever the walker recorded, which keeps
                    // them apart from root entries with null parents.
                    if (xMindNode.Type == "detached")
                    {
                        xMindNode.ParentID = string.Empty;
                        xMindNode.ParentName = string.Empty;
                    }
                    #endregion
                    xMindNode.SheetID = sheetID;
                    xMindNode.SheetName = sheetName;
                    #region
                    if (isItemTag)
                    {
                        xMindNodes.Add(xMindNode);
                    }
                    #endregion
                }
            });//取节点 end

            return xMindNodes;
        }
        #endregion

        #region private static void GetXMindNode(JToken node, Action<JObject> action)
        /// <summary>
        /// Values persist after an array is finished, so an object reached later inherits whatever
        /// was set last.
        /// </summary>
        private static string _type = string.Empty;
        private static string _parentID = string.Empty;
        private static string _parentName = string.Empty;
        /// <summary>
        /// Walks depth-first and pre-order: the action sees an object before its property values
        /// are walked, so it reads the state set for that object's own array item.
        /// </summary>
        private static void GetXMindNode(JToken node, Action<JObject> action)
        {
            if (node.Type == JTokenType.Object)
            {
                action(node as JObject);
                foreach (JProperty child in node.Children<JProperty>())
                {
                    GetXMindNode(child.Value, action);//多维数组
                }
            }
            else if (node.Type == JTokenType.Array)
            {
                foreach (var item in node.Children())
                {
                    _type = ((JProperty)node.Parent).Name;
                    if (_type == "summaries")
                    {
                        // Each summary takes its parent from its own topicId and range.
                        _parentID = item["topicId"].ToString();
                        _parentName = item["range"].ToString();
                    }
                    else if (_type == "attached" || _type == "detached")
                    {
                        // Going up from the item: the array, the "attached" or "detached"
                        // property, the children object, the "children" property, and then the
                        // topic that owns them, whose id and title are used. For a top-level item
                        // the chain stops at the parsed root, whose Parent is null.
                        if (item.Parent.Parent.Parent.Parent != null && item.Parent.Parent.Parent.Parent.Parent["id"] != null)
                        {
                            _parentID = item.Parent.Parent.Parent.Parent.Parent["id"].ToString();
                            _parentName = item.Parent.Parent.Parent.Parent.Parent["title"].ToString();
                        }
                        else
                        {
                            // Clearing the parent makes the callback fall back to the sheet root.
                            _parentID = string.Empty;
                            _parentName = string.Empty;
                        }
                    }

                    // Recursion happens after the state is set, so this item's callback and its
                    // descendants read this item's values until a deeper array overwrites them.
                    GetXMindNode(item, action);//单个数组
                }
            }
        }
        #endregion
    }
}
