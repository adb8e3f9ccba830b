/*
 * Command whose CanExecute reports true for any parameter, so any control bound to it always stays
 * enabled.
 */
using Miverio.IA.Infrastructure.Core;

namespace EvroNix.Partner.PartnerDataManager.Commands.PartnerCommands
{
    public class AddPartnerDirectlyCommand : ExecuCommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
        }
    }
}
