/*
 * Request body carrying account ids; the constructor starts the list empty, so callers can add ids
 * without a null check.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class AccountRequestDto
    {
        public AccountRequestDto()
        {
            accountIds = new List<string>();
        }

        public List<string> accountIds { get; set; }
    }
}
