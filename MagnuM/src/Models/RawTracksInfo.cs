/*
 * Raw track data, made of a list of tracks, each an array of map points, plus a separate parking
 * point.
 */
using System.Collections.Generic;

namespace MagnuM.Models
{
    public sealed class RawTracksInfo
    {
        public IList<MapPointModel[]> Tracks { get; set; }
        public MapPointModel ParkingPoint { get; set; }
    }
}
