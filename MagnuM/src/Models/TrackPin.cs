/*
 * A custom map pin that also carries the map point it shows.
 */
using TK.CustomMap;

namespace MagnuM.Models
{
    public class TrackPin : TKCustomMapPin
    {
        public MapPointModel Point { get; set; }
    }
}
