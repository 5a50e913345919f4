// Stand-in for NControl.Controls' NGraphicsExtensions: converts a Forms colour to an NGraphics colour.
namespace NControl.Controls
{
    public static class NGraphicsExtensions
    {
        public static NGraphics.Color ToNColor(this Xamarin.Forms.Color color)
        {
            return new NGraphics.Color(color.R, color.G, color.B, color.A);
        }
    }
}
