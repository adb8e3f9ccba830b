/*
 * Shows, hides or enables WPF controls according to the product's license grade, through an
 * attached property. A static constructor builds one lookup table per GrantVersonEnum grade. Each
 * table maps a string key from Const to an AuthModel that names a control property and the value
 * to force on it. When XAML or code sets the AuthKey attached property on an element, the change
 * callback picks the table for the grade reported by SystemContext.Product, falling back to the
 * Personal_Try table, and writes the matching value straight onto that element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ThinkingTools.Admin.Security.Enum;
using Miverio.IA.Client.Common;

namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// Holds the grade tables and the AuthKey attached property; every member is static, so callers
    /// need no instance and work through SetAuthKey, GetAuthKey and AuthDics.
    /// </summary>
    public class Auth
    {
        /// <summary>
        /// The outer key is a GrantVersonEnum member name such as "Professional", the inner key is
        /// a Const auth key string, and the value says which control property to set and to what;
        /// the static constructor fills it with five grade tables.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, AuthModel>> AuthDics;
        #region 1、属性注册
        /// <summary>
        /// Registered as an attached string property with no default, so its value is null until
        /// set; WPF calls AuthKeyPropertyChanged only when the value actually changes, so the grade
        /// table is consulted once per change and a later change of product grade is not re-applied
        /// to elements that already carry a key.
        /// </summary>
        public static readonly DependencyProperty AuthKeyProperty =
          DependencyProperty.RegisterAttached("AuthKey", typeof(string), typeof(Auth), new PropertyMetadata(AuthKeyPropertyChanged));
        /// <summary>
        /// Runs once before Auth is first used and stores each grade table under the enum member's
        /// name; Dictionary.Add throws on a repeated key, so the five names must stay distinct or
        /// type initialization fails.
        /// </summary>
        static Auth()
        {
            AuthDics = new Dictionary<string, Dictionary<string, AuthModel>>();
            // Each Init method returns a new dictionary, so no two grades share an AuthModel
            // instance.
            var personalTryDic =  InitPersonal_Try_VersonDic();
            var personalBasicDic = InitPersonal_Basic_VersonDic();
            var personalAnanlyDic = InitPersonal_Ananly_VersonDic();
            var prefessionalDic = InitPrefessionalVersonDic();
            var unGrantedDic = InitUngranted_VersonDic();
            // Keys are stored as the enum name string, matching the lookup in
            // AuthKeyPropertyChanged, which also uses GetCurrentEnum().ToString().
            AuthDics.Add(GrantVersonEnum.Personal_Try.ToString(), personalTryDic);
            AuthDics.Add(GrantVersonEnum.Personal_Basic.ToString(), personalBasicDic);
            AuthDics.Add(GrantVersonEnum.Personal_Analy.ToString(), personalAnanlyDic);
            AuthDics.Add(GrantVersonEnum.Professional.ToString(), prefessionalDic);
            AuthDics.Add(GrantVersonEnum.Ungranted.ToString(), unGrantedDic);
        }
        #endregion
        /// <summary>
        /// Reads the attached AuthKey from any DependencyObject; returns null when nothing was set.
        /// </summary>
        public static string GetAuthKey(DependencyObject dp)
        {
            return (string)dp.GetValue(AuthKeyProperty);
        }

        /// <summary>
        /// Together with GetAuthKey, this accessor pair lets XAML use Auth.AuthKey as an attached
        /// attribute; setting a new, different value runs AuthKeyPropertyChanged on the same
        /// element.
        /// </summary>
        public static void SetAuthKey(DependencyObject dp, string value)
        {
            dp.SetValue(AuthKeyProperty, value);
        }


        /// <summary>
        /// Applies one grade-table entry to the element that received the key; a null or empty key,
        /// a target that is not a UIElement, an unknown key and a null entry all leave the element
        /// untouched. Example: with product grade Professional and key
        /// Const.Client_MainView_lst_Community, the entry has TargetProperty "Visibility" and value
        /// Collapsed, so the element is collapsed; under Personal_Analy the same key makes it
        /// Visible.
        /// </summary>
        private static void AuthKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Dictionary<string, AuthModel> authDic = new Dictionary<string, AuthModel>();
                // Personal_Try is the fallback table, used when the current product grade's name
                // matches none of the stored keys.
                authDic = AuthDics[GrantVersonEnum.Personal_Try.ToString()];
                // Visibility and IsEnabled are UIElement properties, so any other kind of
                // DependencyObject is skipped.
                UIElement ctl = d as UIElement;
                if (ctl == null)
                {
                    return;
                }
                // NewValue is null when the key is cleared; mapping it to an empty string lets one
                // check stop both the cleared and the empty case.
                string authKey = e.NewValue?.ToString() ?? "";
                if (string.IsNullOrEmpty(authKey))
                {
                    return;
                }
                // The grade is read when the key changes, not when the tables were built.
                if (AuthDics.ContainsKey(SystemContext.Product.GetCurrentEnum().ToString()))
                {
                    authDic = AuthDics[SystemContext.Product.GetCurrentEnum().ToString()];
                }
                // A key missing from the chosen table leaves the element at whatever value it
                // already had, so only listed keys are controlled.
                if (authDic.ContainsKey(authKey))
                {
                    AuthModel pair = authDic[authKey];
                    if (pair == null)
                    {
                        return;
                    }
                    // Only "Visibility" and "IsEnabled" are recognised, compared case-sensitively;
                    // an entry with any other TargetProperty is ignored.
                    if (pair.TargetProperty == "Visibility")
                    {
                        // SetValue writes a local value, which outranks style setters;
                        // PropertyValue must be a Visibility here, otherwise WPF throws and the
                        // catch below discards the exception, leaving the element unchanged.
                        ctl.SetValue(UIElement.VisibilityProperty, pair.PropertyValue);
                    }
                    else if (pair.TargetProperty == "IsEnabled")
                    {
                        // For an IsEnabled entry PropertyValue must be a bool for the same reason;
                        // none of the tables below contains such an entry.
                        ctl.SetValue(UIElement.IsEnabledProperty, pair.PropertyValue);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 个人体验
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, AuthModel> InitPersonal_Try_VersonDic()
        {
            // Personal_Try table: the sixteen import, analysis, filter, data, template,
            // parameter-setting and tab keys are Collapsed, and only the Community key is Visible.
            // The collection initializer calls Add, so every Const key within one table must be a
            // different string or the static constructor throws.
            return new Dictionary<string, AuthModel>()
            {
                {Const.Diagram_MainView_lst_ImportBankData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportPhoneData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportWXData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_EachOtherTradeAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonAccountAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_DirectPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_FilterPanel, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_BasicDataInfo, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_TemplateManage, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_BankParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_PhoneParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_WXParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_DataManagement, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_BattleAnaly, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_RelationDiagram, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},

                {Const.Client_MainView_lst_Community, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
            };
        }
        /// <summary>
        /// 个人基础版
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, AuthModel> InitPersonal_Basic_VersonDic()
        {
            // Personal_Basic table, entry for entry the same as Personal_Try: sixteen keys
            // Collapsed, Community Visible.
            return new Dictionary<string, AuthModel>()
            {
                {Const.Diagram_MainView_lst_ImportBankData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportPhoneData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportWXData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_EachOtherTradeAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonAccountAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_DirectPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_FilterPanel, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_BasicDataInfo, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_TemplateManage, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_BankParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_PhoneParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_WXParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_DataManagement, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_BattleAnaly, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_RelationDiagram, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},

                {Const.Client_MainView_lst_Community, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
            };
        }
        /// <summary>
        /// 个人分析版
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, AuthModel> InitPersonal_Ananly_VersonDic()
        {
            // Personal_Analy table: all seventeen keys, Community included, are Visible.
            return new Dictionary<string, AuthModel>()
            {
                {Const.Diagram_MainView_lst_ImportBankData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_ImportPhoneData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_ImportWXData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_EachOtherTradeAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_CommonAccountAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_DirectPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_CommonPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_FilterPanel, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_MainView_lst_BasicDataInfo, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_MainView_lst_TemplateManage, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_BankParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_PhoneParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_WXParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_DataManagement, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_BattleAnaly, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_RelationDiagram, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},

                {Const.Client_MainView_lst_Community, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
            };
        }

        /// <summary>
        /// 专业版
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, AuthModel> InitPrefessionalVersonDic()
        {
            // Professional table: the sixteen feature keys are Visible and only Community is
            // Collapsed, the reverse of the Personal_Try, Personal_Basic and Ungranted tables.
            return new Dictionary<string, AuthModel>()
            {
                {Const.Diagram_MainView_lst_ImportBankData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_ImportPhoneData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_ImportWXData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_EachOtherTradeAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_CommonAccountAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_DirectPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_CommonPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_lst_FilterPanel, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_MainView_lst_BasicDataInfo, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_MainView_lst_TemplateManage, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_BankParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_PhoneParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Client_SystemManageEntryView_lst_WXParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_DataManagement, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_BattleAnaly, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
                {Const.Diagram_MainView_rdb_RelationDiagram, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},

                {Const.Client_MainView_lst_Community, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
            };
        }
        /// <summary>
        /// Table for the Ungranted grade, matching Personal_Try: every key but Community is
        /// Collapsed.
        /// </summary>
        private static Dictionary<string, AuthModel> InitUngranted_VersonDic()
        {
            return new Dictionary<string, AuthModel>()
            {
                {Const.Diagram_MainView_lst_ImportBankData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportPhoneData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_ImportWXData, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_EachOtherTradeAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonAccountAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_DirectPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_CommonPhoneAnalysis, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_lst_FilterPanel, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_BasicDataInfo, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_MainView_lst_TemplateManage, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_BankParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_PhoneParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Client_SystemManageEntryView_lst_WXParamSetting, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_DataManagement, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_BattleAnaly, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},
                {Const.Diagram_MainView_rdb_RelationDiagram, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Collapsed}},

                {Const.Client_MainView_lst_Community, new AuthModel() {TargetProperty = "Visibility",PropertyValue = Visibility.Visible}},
            };
        }
    }
   
}
