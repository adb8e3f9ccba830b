/*
 * Turns icon templates into cached XAML bytes and rebuilds panels from those bytes. A template
 * rendered in an SVGContentPresenter is cloned, and its DrawingGroup is written by XamlWriter. The
 * bytes are stored under the old key plus "_Panel" in the dictionary owned by an SvgXamlCacheInit
 * instance, which also parses the bytes back into SVGIconPanel objects. The cache is loaded from
 * an embedded resource through GetAllPanel and written to a file with BinaryFormatter by
 * SavePanel. FindVisualChildren is a static depth-first tree search that SVGContentPresenter also
 * uses.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Runtime.Serialization.Formatters.Binary;
using Miverio.IA.Client.Common;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SvgConverterManager
    {
        /// <summary>
        /// 将子元素转换为stream流并导出为Xaml
        /// </summary>
        /// <param name="svgCanvas"></param>
        internal byte[] ConverterToXamlStr(SVGContentPresenter svgCanvas)
        {
            // The clone is already shifted to the origin, so the saved XAML carries no leftover
            // offset.
            DrawingVisual subVisual = svgCanvas.GetCloneVisualChild();
            DrawingGroup dg = VisualTreeHelper.GetDrawing(subVisual);
            using (MemoryStream stream = new MemoryStream())
            {
                XamlWriter.Save(dg, stream);
                // The stream is rewound after writing, because otherwise Read would start at the
                // end and copy nothing.
                stream.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }

        public void ResourceInit()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // Component URI to a XAML dictionary inside the named assembly. Merging it into the
            // shared SystemContext.IconResource is what GetAllData later scans.
            Uri Svg = new Uri(@"/Miverio.IA.Client.IconResource;component/Resources/IconThinkingMapResource.xaml", UriKind.RelativeOrAbsolute);
            resourceDictionary.Source = Svg;
            SystemContext.IconResource.MergedDictionaries.Add(resourceDictionary);
        }
        private SvgXamlCacheInit xamlCacheInit = new SvgXamlCacheInit();
        public string GetNewKey(string SvgOldKey)
        {
            // For example, "Star" becomes "Star_Panel", the same result as
            // SvgXamlCacheInit.GetNewKey.
            return $@"{SvgOldKey}_Panel";
        }

        public void ReBuildSVGPanel(SvgViewModel model)
        {
            // The bytes overwrite any earlier entry for the same key, and the panel given to the
            // model is a fresh parse of those same bytes.
            var bytes = ConverterToXamlStr(model.SvgOldData);
            model.SVGNewPanel = xamlCacheInit.XamlStrToPanel(bytes);
            model.SvgNewKey = GetNewKey(model.SvgOldKey);
            IconXamlDic[model.SvgNewKey] = bytes;
        }

        public void ReBuildAllSVGPanel(List<SvgViewModel> svgViewModels)
        {
            // The snapshot is taken before clearing, so a failure on any model restores the cache
            // exactly and rethrows. On success, entries whose keys are not in the list are
            // dropped.
            var previous = new Dictionary<string, byte[]>(IconXamlDic);
            IconXamlDic.Clear();
            try
            {
                foreach (var model in svgViewModels)
                {
                    ReBuildSVGPanel(model);
                }
            }
            catch
            {
                IconXamlDic.Clear();
                foreach (var entry in previous)
                {
                    IconXamlDic[entry.Key] = entry.Value;
                }
                throw;
            }
        }
        /// <summary>
        /// This reads the cache instance's field on every access, because
        /// SvgXamlCacheInit.GetAllPanel replaces that dictionary object rather than filling it.
        /// </summary>
        private Dictionary<string, byte[]> IconXamlDic
        {
            get
            {
                return xamlCacheInit.IconXamlDic;
            }
        }
        public SVGIconPanel GetIconPanel(string SvgNewKey)
        {
            // Each call parses the bytes again, so every caller gets its own panel; an unknown key
            // gives null.
            if (IconXamlDic.TryGetValue(SvgNewKey, out byte[] bytes))
            {
                return xamlCacheInit.XamlStrToPanel(bytes);
            }
            return null;
        }
        public void DeleteXamlPanel(string SvgNewKey)
        {
            IconXamlDic.Remove(SvgNewKey);
        }
        public void SavePanel()
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Title = "保存文件";
            sfd.FileName = xamlCacheInit.XamlResourceName;
            // Cancelling the dialog gives false and nothing is written.
            if (sfd.ShowDialog().Value)
            {
                BinaryFormatter Serializer = new BinaryFormatter();
                using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
                {
                    // Writes the whole dictionary in the format that GetAllPanel reads back from
                    // the embedded resource, under the same default file name.
                    Serializer.Serialize(fs, IconXamlDic);
                }
            }
        }
        public void GetAllPanel()
        {
            xamlCacheInit.GetAllPanel();
        }
        public static List<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();
            // Depth-first: a match is added before its own descendants, and matches nested inside
            // other matches are collected too.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(parent) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(parent, i);
                if (child != null)
                {
                    if (child is T)
                    {
                        childList.Add((T)child);
                    }
                    childList.AddRange(FindVisualChildren<T>(child));
                }
            }
            return childList;
        }
    }
}
