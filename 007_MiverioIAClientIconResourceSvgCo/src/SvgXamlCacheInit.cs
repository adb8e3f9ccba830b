/*
 * Owns the icon XAML cache, a dictionary from panel keys to XAML bytes of DrawingGroup objects,
 * loaded with BinaryFormatter from a resource embedded in the icon assembly. XamlReader parses the
 * bytes with a parser context that maps the SharpVectors runtime namespace. The result is drawn
 * into a DrawingVisual and wrapped in an SVGIconPanel sized to the drawing. SvgConverterManager
 * holds one instance and reads and writes its dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Miverio.IA.Client.Common;
using System.Runtime.Serialization.Formatters.Binary;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SvgXamlCacheInit
    {
        /// <summary>
        /// Serves both as the suffix of the embedded resource name and as the default save file
        /// name, so a saved file matches the name that GetAllPanel looks for.
        /// </summary>
        internal string XamlResourceName = "SvgXamlBinary.dat";
        internal Dictionary<string, byte[]> IconXamlDic = new Dictionary<string, byte[]>();
        public static string GetNewKey(string SvgOldKey)
        {
            return $@"{SvgOldKey}_Panel";
        }
        internal SVGIconPanel XamlStrToPanel(byte[] bytes)
        {
            DrawingVisual visual = XamlStrToVisual(bytes);
            SVGIconPanel panel = new SVGIconPanel
            {
                Background = Brushes.Transparent,
                Width = visual.ContentBounds.Width,
                Height = visual.ContentBounds.Height
            };
            panel.AddVisual(visual);
            return panel;
        }

        internal DrawingVisual XamlStrToVisual(byte[] bytes)
        {
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();

            ParserContext pc = new ParserContext();
            // The "svg" prefix and the clr mapping let XAML that names SharpVectors runtime types
            // resolve them from SharpVectors.Runtime. The parsed root is expected to be a
            // DrawingGroup.
            pc.XmlnsDictionary.Add("svg", "http://sharpvectors.codeplex.com/runtime/");
            pc.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            pc.XamlTypeMapper.AddMappingProcessingInstruction("http://sharpvectors.codeplex.com/runtime/", "SharpVectors.Runtime", "SharpVectors.Runtime");
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                DrawingGroup dg = XamlReader.Load(stream, pc) as DrawingGroup;
                dc.DrawDrawing(dg);
                dc.Close();
            }
            return dv;
        }
        /// <summary>
        /// The same parse as XamlStrToVisual, but it returns the DrawingGroup without drawing it.
        /// </summary>
        internal DrawingGroup XamlStrToDrawingGroup(byte[] bytes)
        {
            ParserContext pc = new ParserContext();
            pc.XmlnsDictionary.Add("svg", "http://sharpvectors.codeplex.com/runtime/");
            pc.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            pc.XamlTypeMapper.AddMappingProcessingInstruction("http://sharpvectors.codeplex.com/runtime/", "SharpVectors.Runtime", "SharpVectors.Runtime");
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                DrawingGroup dg = XamlReader.Load(stream, pc) as DrawingGroup;
                return dg;
            }
        }
        internal DrawingVisual DrawingGroupToVisual(DrawingGroup dg)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext dc = drawingVisual.RenderOpen();
            dc.DrawDrawing(dg);
            dc.Close();
            return drawingVisual;
        }
        internal void GetAllPanel()
        {
            BinaryFormatter Deserializer = new BinaryFormatter();
            // The assembly is loaded by path from the application base directory. The resource
            // name is the assembly name plus ".Resources.SvgBinary." plus XamlResourceName.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Miverio.IA.Client.IconResource.dll"));
            var resourceName = $@"{assembly.GetName().Name}{ ".Resources.SvgBinary."}{XamlResourceName}";
            using (Stream sm = assembly.GetManifestResourceStream(resourceName))
            {
                // A zero-length embedded file gives an empty cache instead of a deserialization
                // call.
                if (sm.Length != 0)
                {
                    // This assigns a new dictionary object, so anyone holding the old reference
                    // sees stale data; SvgConverterManager reads it through a property for that
                    // reason.
                    IconXamlDic = Deserializer.Deserialize(sm) as Dictionary<string, byte[]>;
                }
                else
                {
                    IconXamlDic = new Dictionary<string, byte[]>();
                }
            }
        }
        /// <summary>
        /// Loads the cache and exposes each byte array as a resource keyed by its panel key, merged
        /// directly into SystemContext.IconResource. The values are raw bytes, not templates.
        /// </summary>
        public void Init()
        {
            ResourceDictionary newResource = new ResourceDictionary();
            GetAllPanel();
            foreach (var item in IconXamlDic)
            {
                newResource.Add(item.Key, item.Value);
            }
            SystemContext.IconResource.MergedDictionaries.Add(newResource);
        }
    }
}
