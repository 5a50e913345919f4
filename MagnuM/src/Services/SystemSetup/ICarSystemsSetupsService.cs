/*
 * Holds the list of configured cars with current, last and default-for-connect selections. It also
 * keeps the PIN code, the intro flag and names for three additional channels, with Load and Save
 * around that state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Objects;

namespace MagnuM.Services.SystemSetup
{
	public interface ICarSystemsSetupsService
	{
		bool IsAnySystemAdded { get; }
		IEnumerable<CarInfo> Cars { get; }
		CarInfo LastCar { get; }

		CarInfo CurrentCar { get; set; }

		void UpdateCurrentCar(CarInfo car);

		CarInfo DefaultCarForConnect { get; }
		bool IsIntroShowed { get; set; }
		string PinCode { get; set; }
		string AddChanel1Name { get; set; }
		string AddChanel2Name { get; set; }
		string AddChanel3Name { get; set; }

		void Load();
		void Save();

		Task<AOResult<ETrackServiceAuthResult>> TrackingServiceAuthorizeAsync();

		Task<ECarChangesResult> AddSystemAsync(CarInfo carInfo);

		/// <summary>
		/// Edits and removals find the car by integer id, and editing passes each field separately
		/// instead of a CarInfo.
		/// </summary>
		Task<ECarChangesResult> EditSystemAsync(int editingCarId, string name, string imei, string secretKey,
		    string serverAddress);

		bool RemoveCar(int editingCarId);
	}
}
