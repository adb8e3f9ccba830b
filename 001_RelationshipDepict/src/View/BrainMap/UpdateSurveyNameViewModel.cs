/*
 * Backs a fixed-size rename dialog for a diagram name. InitParm can seed SurveyName from the
 * "data" entry. The confirm command rejects a blank name, or a name containing any of \ / : * ? "
 * < > |, by setting a tip in TipsName and making NullName visible. Otherwise it passes the name to
 * ConfirmComplated and closes the window. Cancel closes the window without calling back.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.View.BrainMap;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RelationshipDepict.View.BrainMap
{
    [RegisterViewModelUrl(typeof(UpdateSurveyName), null, false)]
    public class UpdateSurveyNameViewModel : HViewModelBase
    {
        public UpdateSurveyNameViewModel()
        {
            Name = "重命名";
            ResizeMode = ResizeMode.NoResize;
            Height = 196;
            Width = 360;
        }

        #region 事件处理

        string surveyName = string.Empty;

        /// <summary>
        /// 图示名称
        /// </summary>
        public string SurveyName
        {
            get { return surveyName; }
            set
            {
                this.surveyName = value;
                this.OnPropertyChanged("SurveyName");
            }
        }





        string tipsName = "请输入名称";
        /// <summary>
        /// 提示
        /// </summary>
        public string TipsName
        {
            get { return tipsName; }
            set
            {
                this.tipsName = value;
                this.OnPropertyChanged("TipsName");
            }
        }

        /// <summary>
        /// Starts collapsed, and only the confirm command changes it, always to Visible.
        /// </summary>
        Visibility nullName = Visibility.Collapsed;
        /// <summary>
        /// 全部为空时提示状态
        /// </summary>
        public Visibility NullName
        {
            get { return nullName; }
            set
            {
                this.nullName = value;
                this.OnPropertyChanged("NullName");
            }
        }

        /// <summary>
        /// 图示名称确认
        /// </summary>
        public Action<string> ConfirmComplated { get; set; }

        HCommand _cancelCommand;
        /// <summary>
        /// 取消命令
        /// </summary>
        public HCommand CancelCommand
        {
            // The command is created on first read and reused after that. No second delegate is
            // passed to HCommand.
            get { return _cancelCommand ?? (_cancelCommand = new HCommand(this.ExecuteCancelCommand, null)); }
        }
        private void ExecuteCancelCommand(object obj)
        {
            Windowbase.Close();
        }

        HCommand _confirmCommand;

        /// <summary>
        /// 确认命令
        /// </summary>
        public HCommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ?? (_confirmCommand = new HCommand(this.ExecuteComfirmCommand, null));
            }
        }
        private void ExecuteComfirmCommand(object obj)
        {
            // Whitespace-only text counts as empty, so "   " shows the enter-name tip instead of
            // the character tip.
            if (!string.IsNullOrWhiteSpace(SurveyName))
            {
                // isExtis is true when no forbidden character appears. For "plan/v2" the slash
                // makes it false, so the character tip shows and no callback runs. For an accepted
                // name the callback runs before Close, so the caller gets the name while the
                // dialog is still open.
                if (isExtis(SurveyName))
                {
                    //确认回调
                    ConfirmComplated?.Invoke(SurveyName);

                    //关闭
                    Windowbase.Close();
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

        #endregion

        /// <summary>
        /// 判断是否使用规定内容
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool isExtis(string text)
        {
            // The flag starts true and each check can only clear it, so the result is false if any
            // one of the nine characters occurs. All nine checks run even after a match.
            bool hasThing = true;
            if (text.Contains("\\"))
            {
                hasThing = false;
            }
            if (text.Contains("/"))
            {
                hasThing = false;
            }
            if (text.Contains(":"))
            {
                hasThing = false;
            }
            if (text.Contains("*"))
            {
                hasThing = false;
            }
            if (text.Contains("?"))
            {
                hasThing = false;
            }
            if (text.Contains("\""))
            {
                hasThing = false;
            }
            if (text.Contains("<"))
            {
                hasThing = false;
            }
            if (text.Contains(">"))
            {
                hasThing = false;
            }
            if (text.Contains("|"))
            {
                hasThing = false;
            }
            return hasThing;
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="param">参数</param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // Reads "data" with the indexer, so a non-null dictionary must contain that key. A
            // null value leaves SurveyName unchanged.
            if (param != null && param["data"] != null)
            {
                this.SurveyName = param["data"].ToString();
            }
        }
    }
}
