/*
 * Holds one car's connection and registration details as a SQLite row with an auto-incremented
 * integer key.
 */
using System;
using SQLite;

namespace MagnuM.Objects
{
	public class CarInfo
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public bool IsHasGPSModule { get; set; }
		public String GUID { get; set; }
		public String CarName { get; set; }
		public String IMEI { get; set; }
		public String Phone { get; set; }
		public String SecretKey { get; set; }
		public String RegistrationKey { get; set; }

        public string ServerAddress { set; get; }//Адрес сервера

		public CarInfo()
		{
			// New instances start with Id -1 instead of the default 0.
			Id = -1;
		}

		/// <summary>
		/// Clone CarInfo object
		/// </summary>
		public CarInfo Clone()
		{
			// Copies every property into a new object; the strings are immutable, so sharing their
			// references is enough.
			return (new CarInfo()
			{
				Id = this.Id,
                IsHasGPSModule = this.IsHasGPSModule,
				GUID = this.GUID,
				CarName = this.CarName,
				IMEI = this.IMEI,
				Phone = this.Phone,
				SecretKey = this.SecretKey,
				RegistrationKey = this.RegistrationKey,
				ServerAddress = this.ServerAddress,
            });
		}

	}
}
