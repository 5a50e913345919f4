/*
 * Places direction-arrow pins along a polyline at regular distances and keeps only those near the
 * visible map region. It walks consecutive point pairs and carries leftover distance from one
 * segment to the next. It emits an arrow every half region radius, rotated to the segment's
 * direction, and returns an empty collection for fewer than two points.
 */
using System;
using System.Collections.Generic;
using TK.CustomMap;
using TK.CustomMap.Overlays;

namespace MagnuM.Extensions
{
    public static class AddArrowsOnTrackExtention
    {
        public static IEnumerable<TKCustomMapPin> AddArrowsOnTracks(this TKPolyline track, MapSpan mapRegion)
        {
            ICollection<TKCustomMapPin> pins = new LinkedList<TKCustomMapPin>();
            List<Position> trackPoints = track.LineCoordinates;

            // A radius of 2 km gives a 1 km step between arrows and drops arrows more than 6 km
            // from the region centre.
            double googleSideRadius = mapRegion.Radius.Kilometers * 3;
            double step = mapRegion.Radius.Kilometers / 2;

            double remainsOfMiddle = 0;
            for (int i = 0; i < trackPoints.Count - 1; ++i)
            {
                double dist = trackPoints[i].DistanceTo(trackPoints[i + 1]);
                // Zero-length segments are skipped, so dist is never zero in the division below.
                if (dist == 0) continue; 
                remainsOfMiddle += dist;

                if (remainsOfMiddle < step) continue;

                double x1 = trackPoints[i].Latitude;
                double y1 = trackPoints[i].Longitude;
                double x2 = trackPoints[i + 1].Latitude;
                double y2 = trackPoints[i + 1].Longitude;

                // Example: with 0 carried over and a 2.5 km segment, the total is 2.5. Arrows go
                // at 1.0 and 2.0 km along the segment, which is 40% and 80% of its length, and 0.5
                // carries into the next segment.
                do
                {
                    remainsOfMiddle -= step;
                    double middleDistance = dist - remainsOfMiddle;
                    double dy = y2 - y1;
                    double dx = x2 - x1;
                    double arrowOffset = Math.Sqrt(dx * dx + dy * dy) * (middleDistance / dist);
                    double rad = Math.Atan2(dy, dx);

                    var arrowPos = new Position(x1 +  Math.Cos(rad) * arrowOffset, y1 + Math.Sin(rad) * arrowOffset);
                    
                    // In a do-while, continue jumps to the loop condition, so a dropped arrow has
                    // still used up its step and the walk goes on.
                    if (arrowPos.DistanceTo(mapRegion.Center) > googleSideRadius) continue;
                    
                    pins.Add(new TKCustomMapPin
                    {
                        Position = arrowPos,
                        ShowCallout = false,
                        IsDraggable = false,
                        Image = "ic_arrow",
                        Rotation = rad.ToDegrees(),
                        Anchor = new Xamarin.Forms.Point(0.5, 0.5)
                    });
                } while (remainsOfMiddle >= step);
            }
            return pins;
        }
    }
}
