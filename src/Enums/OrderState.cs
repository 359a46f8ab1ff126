/*
 * Order and operation states parsed from responses; members are numbered implicitly from zero, so
 * reordering them shifts their values.
 */
namespace Clients.Method.Enums
{
	public enum OrderState
	{
		REGISTERED,
		AUTHORIZED,
		P2PAUTHORIZED,
		COMPLETED,
		CANCELED,
		BLOCKED,
		EXPIRED,
		AUTHORIZE,
		AUTHORIZE_BY_TOKEN,
		COMPLETE,
		PURCHASE,
		PURCHASE_BY_TOKEN,
		RECURRING,
		RECURRING_BY_TOKEN,
		REVERSE,
		P2PTRANSFER,
		P2PDEBIT,
		P2PCOMPLETE,
		P2PCREDIT,
		APPROVED
	}
}
