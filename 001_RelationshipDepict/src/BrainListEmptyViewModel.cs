/*
 * Empty view model that the attribute registers as the one bound to BrainListEmptyView.
 */
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict
{
    [RegisterViewModelUrl(typeof(BrainListEmptyView))]
    public class BrainListEmptyViewModel : HViewModelBase
    {
        public BrainListEmptyViewModel()
        {
        }
    }
}
