/*
 * Subclasses TKCustomMap without adding members, so the app has its own map type.
 */
using System.Runtime.CompilerServices;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ExtendedMap : TKCustomMap
    {
    }
}
