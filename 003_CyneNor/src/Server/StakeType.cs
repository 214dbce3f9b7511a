/*
 * Stake levels numbered from Undefined at 0 up to High at 4.
 */
namespace CyneNor.Server {
	public enum StakeType {
		Undefined,
		Micro,
		Low,
		Med,
		High
	}
}
