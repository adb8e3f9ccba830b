/*
 * Refuse command that reports itself runnable for any parameter through CanExecute, so a bound
 * button or menu item always stays enabled.
 */
using Miverio.IA.Infrastructure.Core;

namespace EvroNix.Partner.PartnerDataManager.Commands.PartnerCommands
{
    public class RefuseCommand : ExecuCommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 拒绝
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
        }
    }
}
