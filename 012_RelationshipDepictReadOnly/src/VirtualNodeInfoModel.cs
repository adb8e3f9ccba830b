/*
 * A minimal view-model whose only state is an identifier set to a new GUID string.
 */
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    public class VirtualNodeInfoModel : ViewModelBase
    {
        public VirtualNodeInfoModel()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

    }
}
