using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// Turns a vta:// address into its registered view model: vta://name?key=value builds a new
    /// model, vta://stationarymodel.view/name reuses the one kept by StationaryModelManager.
    /// </summary>
    public class ModelManager
    {
        private readonly Dictionary<string, Type> _types;

        private ModelManager(Dictionary<string, Type> types)
        {
            _types = types;
        }

        public static ModelManager CreateModelManager(Dictionary<string, Type> types, Uri uri)
        {
            return new ModelManager(types);
        }

        /// <summary>
        /// Null when no model is registered under the address. The query pairs (keys lower-cased)
        /// and "data" are handed to InitParm.
        /// </summary>
        public HViewModelBase RealUri(Uri uri, object data, out Uri url, out Action initializedCallback, HViewModelBase parent = null)
        {
            url = uri;
            initializedCallback = null;
            bool isStatic = uri.Host == RegisterViewModelUrlAttribute.StaticScheme;
            string name = (isStatic ? uri.AbsolutePath.Trim('/') : uri.Host).ToLower();
            if (!_types.TryGetValue(name, out Type type))
            {
                return null;
            }
            var param = Uri.UnescapeDataString(uri.Query).TrimStart('?')
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0].ToLower(), pair => (object)(pair.Length > 1 ? pair[1] : null));
            param["data"] = data;

            HViewModelBase model = isStatic ? StationaryModelManager.Get(type) : null;
            if (model != null)
            {
                initializedCallback = model.InitStationaryContent;
                return model;
            }
            model = (HViewModelBase)Activator.CreateInstance(type);
            model.ExtraData = data;
            if (isStatic)
            {
                model.IsStationary = true;
                StationaryModelManager.Add(model);
            }
            model.InitParm(param);
            initializedCallback = model.Initialized;
            return model;
        }
    }
}
