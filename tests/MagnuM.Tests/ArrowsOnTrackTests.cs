using System.Collections.Generic;
using System.Linq;
using MagnuM.Extensions;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Xunit;

namespace MagnuM.Tests
{
    public class ArrowsOnTrackTests
    {
        /// <summary>
        /// A 0.036° span at the equator has a radius of 0.018° of arc, so an arrow every 0.009° of track, and
        /// arrows farther than 0.054° from the centre are dropped. The track runs 0.1° east along the equator,
        /// then 0.1° north: 11 arrows east (0.009° apart), then, carrying the 0.001° left over, arrows north at
        /// 0.008° and 0.017°; the next one (0.026° north, 0.056° from the centre) is too far.
        /// </summary>
        [Fact]
        public void ArrowsAreSpacedByHalfTheRadiusAndPointAlongTheTrack()
        {
            var track = new TKPolyline
            {
                LineCoordinates = new List<Position> { new Position(0, 0), new Position(0, 0.1), new Position(0.1, 0.1) }
            };

            List<TKCustomMapPin> arrows = track.AddArrowsOnTracks(new MapSpan(new Position(0, 0.05), 0.036, 0.036)).ToList();

            Assert.Equal(13, arrows.Count);
            for (int k = 0; k < 11; ++k)
            {
                Assert.Equal(0, arrows[k].Position.Latitude, 9);
                Assert.Equal(0.009 * (k + 1), arrows[k].Position.Longitude, 9);
                Assert.Equal(90, arrows[k].Rotation, 9);
            }
            Assert.Equal(0.008, arrows[11].Position.Latitude, 9);
            Assert.Equal(0.017, arrows[12].Position.Latitude, 9);
            Assert.All(arrows.Skip(11), a => Assert.Equal(0.1, a.Position.Longitude, 9));
            Assert.All(arrows.Skip(11), a => Assert.Equal(0, a.Rotation, 9));
        }
    }
}
