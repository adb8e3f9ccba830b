/*
 * Rename dialog in which the caller passes the current name through InitParm and sets a
 * ConfirmComplated callback, and the user edits SurveyName. ConfirmCommand validates the name
 * before handing it back and closing the window. Validation rejects blank names and names
 * containing any of nine characters, shows the reason through TipsName and makes it visible via
 * NullName. CancelCommand closes the window without calling back.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    //重命名面板
    [RegisterViewModelUrl(typeof(R_UpdateSnergyNameView))]
    public class R_UpdateSnergyNameViewModel : HViewModelBase
    {
        #region  字段
        private DelegateCommand _cancelCommand;
        private DelegateCommand _confirmCommand;
        private string surveyName = string.Empty;
        private string tipsName = "请输入名称";
        private Visibility nullName = Visibility.Collapsed;
        #endregion
        #region  构造函数
        public R_UpdateSnergyNameViewModel()
        {
            // Sets the window title and a fixed size of 360 wide by 7 * 28 = 196 high.
            this.Name = "重命名";
            this.ResizeMode = ResizeMode.NoResize;
            this.Height = (double)(7 * 28);
            this.Width = 360d;
        }
        #endregion
        #region 属性
        public string SurveyName
        {
            get { return surveyName; }
            set
            {
                surveyName = value;
                this.OnPropertyChanged("SurveyName");
            }
        }
        public string TipsName
        {
            get { return tipsName; }
            set
            {
                tipsName = value;
                this.OnPropertyChanged("TipsName");
            }
        }
        public Visibility NullName
        {
            get { return nullName; }
            set
            {
                nullName = value;
                this.OnPropertyChanged("NullName");
            }
        }

        public Action<string> ConfirmComplated { get; set; }
        #endregion

        #region Command
        public DelegateCommand CancelCommand
        {
            // Both commands are created on first access and reused afterwards.
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(ExecuteCancelCommand)); }
        }

        private void ExecuteCancelCommand(object obj)
        {
            this.Windowbase.Close();
        }

        public DelegateCommand ConfirmCommand
        {
            get { return _confirmCommand ?? (_confirmCommand = new DelegateCommand(ExecuteComfirmCommand)); }
        }

        private void ExecuteComfirmCommand(object obj)
        {
            // Whitespace-only names count as empty. Example: "a:b" fails the character check,
            // shows the character tip and keeps the window open, while "ab" is passed to
            // ConfirmComplated, if set, before the window closes.
            if(!string.IsNullOrWhiteSpace(SurveyName))
            {
                if(isExtis(SurveyName)==true)
                {
                    ConfirmComplated?.Invoke(SurveyName);
                    this.Windowbase.Close();
                }
                else
                {
                    TipsName = "请不要输入“\\ / : * ? \" < > |”内的字符";
                    NullName = Visibility.Visible;
                }
            }
            else
            {
                TipsName = "请输入名称";
                NullName = Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns true only when text contains none of the characters \ / : * ? " &lt; &gt; |, and
        /// every check runs even after one has failed.
        /// </summary>
        private bool isExtis(string text)
        {
            bool flag = true;
            if (text.Contains("\\"))
                flag =false;
            if (text.Contains("/"))
                flag = false;
            if (text.Contains(":"))
                flag = false;
            if (text.Contains("*"))
                flag = false;
            if (text.Contains("?"))
                flag = false;
            if (text.Contains("\""))
                flag = false;
            if (text.Contains("<"))
                flag = false;
            if (text.Contains(">"))
                flag = false;
            if (text.Contains("|"))
                flag = false;

            return flag;
        }
        #endregion

        #region 数据上下文注入
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // When param is given it must hold a "data" key, because the dictionary indexer throws
            // on a missing key; a null value leaves SurveyName empty.
            if (param != null && param["data"] != null)
            {
                SurveyName = param["data"].ToString();
            }
        }
        #endregion
    }

}
