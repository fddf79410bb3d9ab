/*
 * Lifecycle states of a device, stored as int values zero through four.
 */
namespace Dalretro.Audio
{
	public enum DeviceState:int
	{
		Closed = 0,
		Opened = 1,
		Stopped = 2,
		Paused = 3,
		InProgress = 4
	}
}
