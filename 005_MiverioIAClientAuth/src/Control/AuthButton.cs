/*
 * A WPF button that sets its visibility, width and a separate enable flag from permission entries
 * looked up by AuthKey. Changing AuthKey, RoleType, Condition or BatchId reruns LoadAuth, which
 * reads the current model from ClientFuncAuth.Instance. If the button's BatchId differs from the
 * model's batch, it binds BatchId to the batch view model and stops. That binding fires the
 * BatchId callback, which reruns LoadAuth, so a later batch change also refreshes the button.
 * Entries are applied only when RoleType is not 100 and equals the Self of the first entry found
 * for the key.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Auth.Control
{
    public class AuthButton : Button
    {
        public int RoleType
        {
            get { return (int)GetValue(RoleTypeProperty); }
            set { SetValue(RoleTypeProperty, value); }
        }

        /// <summary>
        /// The default of 100 acts as "no role": LoadAuth does nothing until RoleType is set to
        /// another value.
        /// </summary>
        public static readonly DependencyProperty RoleTypeProperty =
          DependencyProperty.Register("RoleType", typeof(int), typeof(AuthButton),
          new PropertyMetadata(100, RoleTypeChangedCallback));

        /// <summary>
        /// Reloading here lets the button react when the role is set after AuthKey.
        /// </summary>
        public static void RoleTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AuthButton)d).LoadAuth();
        }

        public bool TargetHasSynergy
        {
            get { return (bool)GetValue(TargetHasSynergyProperty); }
            set { SetValue(TargetHasSynergyProperty, value); }
        }

        public static readonly DependencyProperty TargetHasSynergyProperty =
          DependencyProperty.Register("TargetHasSynergy", typeof(bool), typeof(AuthButton),
          new PropertyMetadata(false, TargetHasSynergyChangedCallback));

        public static void TargetHasSynergyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool FuncBottonEnable
        {
            get { return (bool)GetValue(FuncBottonEnableProperty); }
            set { SetValue(FuncBottonEnableProperty, value); }
        }

        /// <summary>
        /// The default is true, and SetAuthData resets it to true before applying entries. The
        /// button's own IsEnabled is never changed; only this flag is.
        /// </summary>
        public static readonly DependencyProperty FuncBottonEnableProperty =
          DependencyProperty.Register("FuncBottonEnable", typeof(bool), typeof(AuthButton),
          new PropertyMetadata(true, FuncBottonEnableChangedCallback));

        public static void FuncBottonEnableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// SetAuthData compares against this value: any other AuthFuncType lifts the button's
        /// MaxWidth.
        /// </summary>
        private static string defaultAuthFuncType = "100";
        public string AuthFuncType
        {
            get { return (string)GetValue(AuthFuncTypeProperty); }
            private set { SetValue(AuthFuncTypeProperty, value); }
        }
        /// <summary>
        /// The setter is private, so this value comes only from a permission entry.
        /// </summary>
        public static readonly DependencyProperty AuthFuncTypeProperty =
          DependencyProperty.Register("AuthFuncType", typeof(string), typeof(AuthButton),
          new PropertyMetadata(defaultAuthFuncType, AuthFuncTypeChangedCallback));

        public static void AuthFuncTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        public string AuthKey
        {
            get { return (string)GetValue(AuthKeyProperty); }
            set { SetValue(AuthKeyProperty, value); }
        }

        /// <summary>
        /// While AuthKey is null or empty, LoadAuth does nothing. The key strings are the ones held
        /// in Const.
        /// </summary>
        public static readonly DependencyProperty AuthKeyProperty =
          DependencyProperty.Register("AuthKey", typeof(string), typeof(AuthButton),
          new PropertyMetadata(null, AuthKeyChangedCallback));

        public static void AuthKeyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AuthButton)d).LoadAuth();
        }

        public int Condition
        {
            get { return (int)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// Compared as a string with each IsEnabled entry's Condition. For example, Condition 2
        /// applies only entries whose Condition prints as "2".
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
          DependencyProperty.Register("Condition", typeof(int), typeof(AuthButton),
          new PropertyMetadata(100, ConditionChangedCallback));

        public static void ConditionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AuthButton)d).LoadAuth();
        }

        /// <summary>
        /// Entries are applied in list order, so a later entry for the same property overrides an
        /// earlier one. For example, a Visibility entry after an AuthFuncType entry can hide the
        /// button again.
        /// </summary>
        private void SetAuthData(List<ClientAuthModel> authModels)
        {
            // Resetting first keeps an earlier disable from lasting when the new list has no
            // matching IsEnabled entry.
            FuncBottonEnable = true;
            foreach (var item in authModels)
            {
                if (item.PropertyName == nameof(AuthFuncType))
                {
                    if (item.PropertyValue != null)
                    {
                        AuthFuncType = item.PropertyValue.ToString();
                        Visibility = Visibility.Visible;
                        if(defaultAuthFuncType!= AuthFuncType)
                        {
                           this.MaxWidth = double.MaxValue;
                        }
                    }
                }
                if (item.PropertyName == nameof(Visibility))
                {
                    if (item.PropertyValue != null)
                    {
                        // The text is parsed as an integer and cast to the enum: "0" is Visible,
                        // "1" is Hidden and "2" is Collapsed. Text that is not a number throws.
                        Visibility = (Visibility)(byte)int.Parse(item.PropertyValue);
                    }
                }
                if (item.PropertyName == nameof(IsEnabled))
                {
                    if (item.PropertyValue != null)
                    {
                        if (item.Condition.ToString() == Condition.ToString())
                        {
                            FuncBottonEnable = bool.Parse(item.PropertyValue);
                        }
                    }
                }
            }
        }
        public string BatchId
        {
            get { return (string)GetValue(BatchIdProperty); }
            private set { SetValue(BatchIdProperty, value); }
        }

        /// <summary>
        /// The setter is private; the value arrives only through the binding made in LoadAuth.
        /// </summary>
        public static readonly DependencyProperty BatchIdProperty =
          DependencyProperty.Register("BatchId", typeof(string), typeof(AuthButton),
          new PropertyMetadata(null, BatchIdChangedCallback));

        public static void BatchIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AuthButton)d).LoadAuth();
        }

        /// <summary>
        /// 加载权限
        /// </summary>
        private void LoadAuth()
        {
            if (!string.IsNullOrEmpty(AuthKey))
            {
                // An int always prints as a non-empty string, so only the check against 100
                // filters here.
                if (!string.IsNullOrEmpty(RoleType.ToString()) && RoleType != 100)
                {
                    FuncAuthViewModel authModel = ClientFuncAuth.Instance.GetCurrentClientFuncAuth();
                    // Binding and then returning avoids applying entries for an old batch. The
                    // binding changes BatchId, whose callback runs LoadAuth again with the batches
                    // now equal.
                    if (BatchId != authModel.BatchModel.BatchId)
                    {
                        System.Windows.Data.Binding BatchIdBinding = new System.Windows.Data.Binding();
                        BatchIdBinding.Source = authModel.BatchModel;
                        BatchIdBinding.Path = new PropertyPath("BatchId");
                        SetBinding(AuthButton.BatchIdProperty, BatchIdBinding);
                        return;
                    }
                    if (authModel != null && !authModel.IsEmpty)
                    {
                        if (authModel.authDic != null)
                        {
                            if (authModel.authDic.TryGetValue(AuthKey, out List<ClientAuthModel> authlist))
                            {
                                if (authlist.Count > 0)
                                {
                                    // Only the first entry's Self is compared with the role; the
                                    // other entries' Self values are not checked.
                                    if (RoleType.ToString() == authlist.First().Self.ToString())
                                    {
                                        SetAuthData(authlist);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
