using CoreData2D;
using Manticore.Level;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// Boxagon2D separating-axis collision, as CollisionPhysics and the line-of-sight code call it.
    /// </summary>
    public class CollisionTests
    {
        /// <summary>A w x h box with its top-left corner at (x, y), made as NPCollisionPhysics.CreateBoundingBox makes one.</summary>
        private static Boxagon2D Box(float x, float y, float w, float h)
        {
            Boxagon2D box = new Boxagon2D(new[] { new Vector2(0, 0), new Vector2(w, 0), new Vector2(w, h), new Vector2(0, h) });
            box.SetPosition(x, y);
            return box;
        }

        [Theory]
        [InlineData(8f, 4f, true)]      // overlapping by 2 x 6
        [InlineData(12f, 4f, false)]    // 2 apart on X
        public void Intersects_IsTrueOnlyWhenTheBoxesOverlap(float otherX, float otherY, bool overlap)
        {
            Assert.Equal(overlap, Boxagon2D.Intersects(Box(0, 0, 10, 10), Box(otherX, otherY, 10, 10)));
        }

        [Fact]
        public void CheckCollision_PushesAnOverlappingBoxOutAlongTheShallowestAxis()
        {
            // The other box overlaps by 2 on X and 6 on Y: the way out is 2 to the left.
            CollisionResult result = Boxagon2D.CheckCollision(Box(0, 0, 10, 10), Box(8, 4, 10, 10), Vector2.Zero);

            Assert.True(result.Intersecting);
            Assert.Equal(-2f, result.PushApartVector.X, 3);
            Assert.Equal(0f, result.PushApartVector.Y, 3);
        }

        [Fact]
        public void CheckCollision_PredictsAHitFromTheVelocity_AndPushesBackTheExcess()
        {
            // 2 apart and moving 3 toward the other box: not touching yet, but 1 too far after the move.
            CollisionResult result = Boxagon2D.CheckCollision(Box(0, 0, 10, 10), Box(12, 0, 10, 10), new Vector2(3, 0));

            Assert.False(result.Intersecting);
            Assert.True(result.WillCollide);
            Assert.Equal(-1f, result.PushApartVector.X, 3);
            Assert.Equal(0f, result.PushApartVector.Y, 3);
        }

        [Fact]
        public void Surface_FromALevelsBoxAwayFromTheOrigin_StaysWhereTheBoxIs()
        {
            // A wall saved with its position, as Boxagon2DXMLWrapper keeps it, loaded as a level loads it.
            Surface wall = new SurfaceStubXML(new Boxagon2DXMLWrapper(Box(100, 50, 32, 32)), Surface.SurfaceType.Normal).ConvertToSurface();

            Assert.True(wall.Contains(new Vector2(116, 66)));
            Assert.False(wall.Contains(new Vector2(16, 16)));
            Assert.Equal(new Rectangle(100, 50, 32, 32), wall.BoundingBoxForParition);
        }
    }
}
