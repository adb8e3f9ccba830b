/*
 * Asynchronous command that takes any object and yields a ResultModel wrapping a
 * PartnerDetailModel; IsGlobalSearch starts false and marks whether the call comes from the home
 * page.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Commands;
using EvroNix.Partner.Model;
using EvroNix.Partner.View;

namespace EvroNix.Partner.PartnerDataManager.Commands.PartnerCommands
{
    public class UserSearchCommand : ExecuObjectAsynCommand<object, ResultModel<PartnerDetailModel>>
    {
        PartnerDetailView _window;

        /// <summary>
        /// 是否是首页调用，搜索到数据直接打开详情
        /// </summary>
        public bool IsGlobalSearch { get; set; } = false;
    }
}
