/*
 * Declares a status enumeration whose members carry explicit integer values from 0 through 18.
 */
namespace Clients.Method.Enums;

public enum Status
{
    /// <summary>
    /// The values are set explicitly, so reordering the members leaves each name's number
    /// unchanged.
    /// </summary>
    REGISTERED = 0,
    AUTHORIZED = 1,
    P2PAUTHORIZED = 2,
    COMPLETED = 3,
    CANCELED = 4,
    BLOCKED = 5,
    EXPIRED = 6,
    AUTHORIZE = 7,
    AUTHORIZE_BY_TOKEN = 8,
    COMPLETE = 9,
    PURCHASE = 10,
    PURCHASE_BY_TOKEN = 11,
    RECURRING = 12,
    RECURRING_BY_TOKEN = 13,
    REVERSE = 14,
    P2PTRANSFER = 15,
    P2PDEBIT = 16,
    P2PCOMPLETE = 17,
    P2PCREDIT = 18
}
