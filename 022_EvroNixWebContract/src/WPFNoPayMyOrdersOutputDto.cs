/*
 * Wraps a list of unpaid orders, each a BaseOrderOutputDto.
 */
using System.Collections.Generic;

namespace EvroNix.Web.Contract
{
    public class WPFNoPayMyOrdersOutputDto
    {
        public List<BaseOrderOutputDto>noPayMyOrders { get; set; }
    }
}
