/*
 * Client contract for a GPS tracking service: register and authorize a device id, add a car, then
 * resolve the car's tracking-system id. The day-list and track queries take that id rather than a
 * CarInfo.
 */
using System;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Objects;

namespace MagnuM.Services.Tracking
{
	public interface IGpsTrackingService
	{
		Task<AOResult> RegisterDeviceAsync(string deviceId);

		Task<AOResult<ETrackServiceAuthResult>> AuthorizeAsync(string deviceId);
		Task<AOResult> AddSystemAsync(CarInfo carInfo);

		Task<AOResult<string>> GetTrackingSystemIdAsync(CarInfo carInfo);

		Task<AOResult<DateTime[]>> GetActiveTrackingDaysAsync(string trackSystemId);

		Task<AOResult<RawTracksInfo>> GetTrakAsync(string trackSystemId, DateTime day);
	}
}
