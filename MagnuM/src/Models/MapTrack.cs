/*
 * Pairs a track polyline with its pins. Both are assigned only by the constructor, yet the pin
 * collection itself can still be modified.
 */
using System.Collections.Generic;
using TK.CustomMap.Overlays;

namespace MagnuM.Models
{
    public sealed class MapTrack
    {
        public TKPolyline Polyline { get; private set; }
        public ICollection<TrackPin> TrackPins { get; private set; }

        public MapTrack(TKPolyline track, ICollection<TrackPin> trackPins)
        {
            Polyline = track;
            TrackPins = trackPins;
        }
    }
}
