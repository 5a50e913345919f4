/*
 * Start and stop calls for device vibration, with no duration or pattern arguments.
 */
namespace MagnuM.Services.Vibration
{
	public interface IVibrationService
	{
		void StartVibrate();
		void StopVibrate();
	}
}
