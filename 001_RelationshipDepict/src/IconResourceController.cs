/*
 * Merges four icon resource dictionaries into the shared icon resources. It then reads the flag
 * icon configuration XML from the icon assembly, orders its classifications and icons, and stores
 * both as JSON strings in the data cache. Any exception along the way is logged and swallowed, so
 * the cache keys can stay unset.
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
using System.Windows.Controls;

namespace RelationshipDepict
{
    public class IconResourceController
    {
        public static void FlagIconInit()
        {
            try
            {
                //载入动态资源
                Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Miverio.IA.Client.IconResource;component/Resources/PriorityResource.xaml", UriKind.RelativeOrAbsolute) });
                Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Miverio.IA.Client.IconResource;component/Resources/ProgressResource.xaml", UriKind.RelativeOrAbsolute) });
                Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Miverio.IA.Client.IconResource;component/Resources/FigureResource.xaml", UriKind.RelativeOrAbsolute) });
                Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Miverio.IA.Client.IconResource;component/Resources/SymbolResource.xaml", UriKind.RelativeOrAbsolute) });
                var stream = Application.GetResourceStream(new Uri("pack://application:,,,/Miverio.IA.Client.IconResource;component/UserSetting/FlagIconConfig.xml", UriKind.Absolute)).Stream;
                IconConfig iconConfig;
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                iconConfig = new XmlSerializer<IconConfig>(Encoding.UTF8).DeserializeFromSteam(bytes);
                // The resulting classification order becomes the index used below to order the
                // icons.
                iconConfig.Classifys = iconConfig.Classifys.OrderBy(x => x.Sort).ThenBy(x => x.Name).ToList();
                var idxRef = iconConfig.Classifys.Select(x => x.Name).ToList();
                var noGroupIcons = iconConfig.Icons.Where(x => string.IsNullOrEmpty(x.Group));
                // Grouped icons follow the position of their Group in the sorted classification
                // list, then their own Sort, and icons without a group come after them. With
                // classifications B then A, an icon in B gets index 0 and one in A gets 1. An
                // unknown group gets -1 and sorts first. Union also drops repeated entries by
                // default equality.
                iconConfig.Icons = iconConfig.Icons.Where(x => !string.IsNullOrEmpty(x.Group)).OrderBy(x => idxRef.IndexOf(x.Group)).ThenBy(x => x.Sort).Union(noGroupIcons).ToList();
                // Classifications and icons are cached as separate JSON strings under their own
                // keys.
                DataCache.Set<string>("FlagIconClassify", JsonConvert.SerializeObject(iconConfig.Classifys));
                DataCache.Set<string>("FlagIcons", JsonConvert.SerializeObject(iconConfig.Icons));
            }
            catch(Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
    }
}
