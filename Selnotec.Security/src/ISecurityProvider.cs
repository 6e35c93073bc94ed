/*
 * Declares a contract with a user identity, a settable count and a per-DataRow yes/no check.
 */
namespace Selnotec.Security
{
	public interface ISecurityProvider
	{
		int MatchingRecordsCount { get; set; }
		UserIdentity UserIdentity { get; }
		bool IsUserAllowedToDataRow(System.Data.DataRow dataRow);
	}
}
