/*
 * Per-platform font family strings: iOS uses the font name, Android the file name followed by '#'
 * and the family, and Windows Phone an empty string.
 */
using Xamarin.Forms;

namespace MagnuM
{
	public static class Styles
	{
		public static string FontMyriadProSemibold = Device.OnPlatform("MyriadPro-Semibold", "MyriadPro-Semibold.ttf#MyriadPro-Semibold", "");
		public static string FontMyriadProRegular = Device.OnPlatform("MyriadPro-Regular", "MyriadPro-Regular.ttf#MyriadPro-Regular", "");
		public static string FontMyriadProItalic = Device.OnPlatform("MyriadPro-Italic", "MyriadPro-Italic.ttf#MyriadPro-Italic", "");
	}
}
