/*
 * Holds app-wide values: status-bar sizes derived from one another, engine-start failure and
 * server error codes in nested classes, connection settings, timeouts, message framing strings and
 * two cubic functions. Most members are const, so their values are compiled into each caller.
 * SCREEN_WIDTH, SCREEN_HEIGHT and the two map key fields are mutable statics that any code can
 * reassign.
 */
using System;
using Xamarin.Forms;

namespace MagnuM.ProjConstants
{
    public static class AppConstants
    {
        public const int TOP_ROW_HEIGHT = 123;
        /// <summary>
        /// Integer division makes this 123 / 2 = 61, so STATEBAR_HEIGHT comes to 123 + 61 + 22 =
        /// 206.
        /// </summary>
        public const int CENTER_ROW_HEIGHT = TOP_ROW_HEIGHT / 2;
        public const int BOTTOM_ROW_HEIGHT = 22;
        public const int STATEBAR_HEIGHT = TOP_ROW_HEIGHT + CENTER_ROW_HEIGHT + BOTTOM_ROW_HEIGHT;
		public const double STATEBAR_START_POSITION_Y = -184;

        /// <summary>
        /// Starts at 0,0 with width 1 and height STATEBAR_HEIGHT, which is 206.
        /// </summary>
        public static readonly Rectangle HEADER_BOUNDS = new Rectangle (0, 0, 1, STATEBAR_HEIGHT);

		public const double DEFAULT_MAP_REGION_SIZE = 0.005;

		// Engine Start Fail Codes
		public static class EngineStartFailCodes
		{	
			/// <summary>
			/// The values are not contiguous: 0x0C to 0x0E and 0x12 are absent, so they can't be
			/// used as array indices.
			/// </summary>
			public const int UNKNOWN = 0x00;
			public const int SYSTEM_IS_NOT_FORCED = 0x01;
			public const int SERVICE_MODE_IS_ON = 0x02;
			public const int NO_RESERVATION = 0x03;
			public const int DRIVER_DOOR_IS_OPEN = 0x04;
			public const int DOORS_ARE_OPEN = 0x05;
			public const int HOOD_IS_OPEN = 0x06;
			public const int TRUNK_IS_OPEN = 0x07;
			public const int ENGINE_BLOKED = 0x08;
			public const int ENGINE_HAS_ALLREADY_WORKED = 0x09;
			public const int PARKING_OFF = 0x0A;
			public const int CHANEL_PROBLEMS = 0x0B;
			public const int PARKING_RESET = 0x0F;
			public const int IGNITION_LOST = 0x10;
			public const int NO_OIL_PRESSURE = 0x11;
			public const int VIOLATED_SECURITY_PERIMETER	= 0x13;
		}

		// Server Error Codes
		public static class ServerErrorCodes
		{	
			/// <summary>
			/// The four negative codes stay separate from the positive HOST_NOT_FOUND value.
			/// </summary>
			public const int OPERATION_IS_EXECUTING = -1;
			public const int TIMEOUT = -2;
			public const int CAR_DISCONNECTED = -3;
			public const int UNEXPECTRED_DISCONNECTION = -4;
			public const int HOST_NOT_FOUND = 11001;
		}

		public static string GOOGLE_MAP_API_KEY = "<GOOGLE_MAP_API_KEY>";
		public static string ANDROID_GOOGLE_MAP_API_KEY = "<ANDROID_GOOGLE_MAP_API_KEY>";

		public const string MAGNUM_M8_SERVER_ADRES = "srv1.carguard.example";
		public const string GPS_TRACKING_SERVER = "https://gps.carguard.example/1.0/";
		public const int MAGNUM_M8_PORT = 8082;

		// Contacts Page
		public const string CONTACT_US_EMAIL = "support@carguard.example";

		// Messaging
		public const string SERVER_MESSAGE_PREFIX = "Z:";
		public const string SERVER_MESSAGE_SUFFIX = "\n";

		// Default parameters
		public const char FILLING_KEY_VODIDS = '%';
		/// <summary>
		/// Stays at -1 until some code assigns a real size.
		/// </summary>
		public static int SCREEN_WIDTH = -1;
		public static int SCREEN_HEIGHT = -1;
		public const string DATA_NOT_AVAILABLE = "n/a";
		/// <summary>
		/// A cubic in x: x = 0 gives 90, and x = 10 gives -0.178667 + 4.1 - 32.0333 + 90, or about
		/// 61.89.
		/// </summary>
		public static readonly Func<double, double> ANGLE_CALC_FUNC = 
			x => -0.000178667 * x * x * x + 0.041 * x * x - 3.20333 * x + 90;

		/// <summary>
		/// Has the same cubic form with other coefficients; x = 0 gives 20.
		/// </summary>
		public static readonly Func<double, double> DISTANSE_CALC_FUNC = 
			x => -0.0000357333 * x * x * x + 0.0082 * x * x - 0.660667 * x + 20;
		public const string OFF = "off";

		// Timeouts
		public const ushort AUTH_LIMITATION_TIMEOUT = 20000;
		public const int REFORCE_TIME = 30000;
		public const int SERVER_RESPONCE_TO_MESSAGE_TIMEOUT = 20000;
		public const int PING_CONNECTION_INTERVAL = 30000;
		public const int HTTP_CLIENT_TIMEOUT = 30000;

		/// <summary>
		/// Declared as a byte, so the value cannot exceed 255.
		/// </summary>
		public const byte DISCONNECTION_MINUTES_DELAY = 3;

		/// <summary>
		/// Shares the value 0 with EngineStartFailCodes.UNKNOWN, so a 0 only has meaning once you
		/// know which code set it came from.
		/// </summary>
		public const int ALL_OK = 0;

		public const int ADDITIONAL_CHANNEL_LENGTH = 8;
		/// <summary>
		/// 2 * 7 gives 14.
		/// </summary>
		public const int MAX_SCHEDULE_LENGTH = 2 * 7;
		public const double SIDE_MENU_BAR_PROPORTION_WIDTH = 0.27;
		/// <summary>
		/// 1 - 0.27 = 0.73, so changing SIDE_MENU_BAR_PROPORTION_WIDTH also moves this position.
		/// </summary>
		public const double RIGHT_SIDE_MENU_BAR_RELATIVE_X = 1 - SIDE_MENU_BAR_PROPORTION_WIDTH;

		public const uint ANIMATION_DURATION = 150;
		public const uint CAR_ROTATION_DURATION = 250;
    }
}
