/*
 * Runs the same load, order and cache steps as the flag icon loader, but for thinking-map icons.
 * It merges one dictionary, reads IconConfigForThinkingMap.xml, and caches the results under the
 * IconThinkingMap keys. The dictionary merge sits outside the try, so a failure there reaches the
 * caller instead of being logged.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Cache;
using Miverio.IA.Infrastructure.Core.Serializer;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace RelationshipDepict
{
    public class ThinkingMapResourceController
    {
        public static void Init()
        {
            //载入动态资源
            Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Miverio.IA.Client.IconResource;component/Resources/IconThinkingMapResource.xaml", UriKind.RelativeOrAbsolute) });
            try
            {
                var stream = Application.GetResourceStream(new Uri("pack://application:,,,/Miverio.IA.Client.IconResource;component/UserSetting/IconConfigForThinkingMap.xml", UriKind.Absolute)).Stream;
                IconConfig iconConfig;
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                iconConfig = new XmlSerializer<IconConfig>(Encoding.UTF8).DeserializeFromSteam(bytes);
                // Classifications are sorted by Sort, then Name, and their order ranks the icons'
                // groups.
                iconConfig.Classifys = iconConfig.Classifys.OrderBy(x => x.Sort).ThenBy(x => x.Name).ToList();
                var idxRef = iconConfig.Classifys.Select(x => x.Name).ToList();
                var noGroupIcons = iconConfig.Icons.Where(x => string.IsNullOrEmpty(x.Group));
                // Icons whose group is missing from the classifications get IndexOf -1 and sort
                // before every known group. Icons without a group are appended last.
                iconConfig.Icons = iconConfig.Icons.Where(x => !string.IsNullOrEmpty(x.Group)).OrderBy(x => idxRef.IndexOf(x.Group)).ThenBy(x => x.Sort).Union(noGroupIcons).ToList();
                // Stored as JSON text, so readers of these keys must deserialize them.
                DataCache.Set<string>("IconThinkingMapClassify", JsonConvert.SerializeObject(iconConfig.Classifys));
                DataCache.Set<string>("IconThinkingMaps", JsonConvert.SerializeObject(iconConfig.Icons));
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
    }
}
