/*
 * Game speed levels; Undefined is 0, the default, then Normal, Fast, Hyper.
 */
namespace CyneNor.Server {
	public enum SpeedType {
		Undefined,
		Normal,
		Fast,
		Hyper
	}
}
