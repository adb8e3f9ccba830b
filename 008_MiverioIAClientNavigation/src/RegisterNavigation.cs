/*
 * Scans an assembly once and wires its classes into NavigationService and the application
 * resources. Classes with RegisterViewModelUrlAttribute get a DataTemplate for their view and are
 * registered by URL or class name, with static ones also added to the static table. Classes with
 * RegisterOutAppModelUrlAttribute become launchable external programs. RedirectViewAttribute
 * classes are handled in a second pass after all of that, so their templates override the first
 * pass.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 自动页面注册
    /// </summary>
    public class RegisterNavigation
    {
        /// <summary>
        /// 批量注册页面
        /// </summary>
        /// <param name="ass"></param>
        public static void RegisterPage(Assembly ass)
        {
            var _models = ass.GetTypes();
            foreach (var model in _models)
            {
                // Only the first matching attribute is read, and inherited attributes are ignored
                // because inherit is false.
                object[] _attributes = model.GetCustomAttributes(typeof(RegisterViewModelUrlAttribute), false);
                if (_attributes.Length > 0)
                {
                    RegisterViewModelUrlAttribute attribute = _attributes[0] as RegisterViewModelUrlAttribute;
                    if (attribute.ViewType != null)
                    {
                        // Keying the template by DataTemplateKey makes WPF choose this view
                        // implicitly for any content of the view-model type.
                        DataTemplate _DataTemplate = new DataTemplate
                        {
                            DataType = model,
                            VisualTree = new FrameworkElementFactory(attribute.ViewType)
                        };
                        Application.Current.Resources.Add(_DataTemplate.DataTemplateKey, _DataTemplate);
                    }
                    // An empty or whitespace RelativeUrl falls back to the class name; for
                    // example, HomeViewModel with no URL is registered as homeviewmodel.
                    if (!string.IsNullOrEmpty(attribute.RelativeUrl))
                    {
                        if (attribute.IsStatic)
                        {
                            // Static models put their view type, not the view-model type, into the
                            // static table, and are still registered as ordinary models as well.
                            NavigationService.RegisterStaticModel(attribute.RelativeUrl, attribute.ViewType);
                        }
                        NavigationService.RegisterModel(attribute.RelativeUrl, model);
                    }
                    else
                    {
                        if (attribute.IsStatic)
                        {
                            NavigationService.RegisterStaticModel(model.Name, attribute.ViewType);
                        }
                        NavigationService.RegisterModel(model.Name, model);
                    }
                }

                object[] _RegisterOutApp = model.GetCustomAttributes(typeof(RegisterOutAppModelUrlAttribute), false);
                if (_RegisterOutApp.Length > 0)
                {
                    RegisterOutAppModelUrlAttribute attribute = _RegisterOutApp[0] as RegisterOutAppModelUrlAttribute;

                    if (!string.IsNullOrEmpty(attribute.RelativeUrl))
                    {
                        NavigationService.RegisterOutAppModel(attribute.RelativeUrl, model);
                    }
                    else
                    {
                        NavigationService.RegisterOutAppModel(model.Name, model);
                    }
                }
            }
            var _ReDirectModels = ass.GetTypes().Where(T => T.GetCustomAttributes(typeof(RedirectViewAttribute), false).Length > 0).ToList();
            foreach (var model in _ReDirectModels)
            {
                var _ReDirectModelAttribute = model.GetCustomAttributes(typeof(RedirectViewAttribute), false)[0] as RedirectViewAttribute;
                DataTemplate _DataTemplate = new DataTemplate
                {
                    DataType = _ReDirectModelAttribute.ViewModelType,
                    VisualTree = new FrameworkElementFactory(model)
                };
                // Removing first lets a redirect replace a template the first pass added for the
                // same view model without a duplicate-key error.
                Application.Current.Resources.Remove(_DataTemplate.DataTemplateKey);
                Application.Current.Resources.Add(_DataTemplate.DataTemplateKey, _DataTemplate);
            }
        }
    }
}
