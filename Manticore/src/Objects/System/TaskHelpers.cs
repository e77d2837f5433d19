/*
 * Static helpers that answer spatial questions for entity behaviour: whether a point lies on a
 * surface near the camera, and the distance to the nearest player or that player itself, found by
 * checking every player in the manager's Players list.
 */
using System;
using System.Collections.Generic;
using Manticore.Level;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Manticore.Objects.System
{
    public static class TaskHelpers
    {
        /// <summary>
        /// Uses the manager's cached surface query over the camera's partition viewport, so
        /// surfaces outside those cells are never tested.
        /// </summary>
        public static bool IsPointIntersectingWithASurface(Vector2 worldPt)
        {
            List<Surface> surfaces = ManticoreEngine.GOM.FindAllSurfacesInIntersectingPartitions(ManticoreEngine.Camera.PartitionViewport);

            for (int i = 0; i < surfaces.Count; i++)
            {
                if (surfaces[i].Definition == Surface.SurfaceDefinition.Box)
                {
                    if (surfaces[i].Collision.BoundingBox.Contains(worldPt))
                        return true;
                }
                else if (surfaces[i].Definition == Surface.SurfaceDefinition.Line)
                {
                    // A line counts as hit within 15 units of its top-most point's height and
                    // between its end x values; for example, a line from x 100 to 200 at y 300
                    // matches (150, 312) but not (150, 320).
                    if (Math.Abs(surfaces[i].Collision.CollisionLine.TopMostPoint.Y - worldPt.Y) <= 15 &&
                        surfaces[i].Collision.CollisionLine.LeftMostPoint.X <= worldPt.X && surfaces[i].Collision.CollisionLine.RightMostPoint.X >= worldPt.X)
                            return true;
                }
            }

            return false;
        }

        public static float FindDistanceToPlayer(Vector2 fromThisPos)
        {
            double minDistance = double.MaxValue;
            List<BaseEntity> players = ManticoreEngine.GOM.Players;

            for (int i = 0; i < players.Count; i++)
            {
                double distance = Math.Sqrt(Math.Pow(fromThisPos.X - players[i].X, 2) + Math.Pow(fromThisPos.Y - players[i].Y, 2));

                if (distance < minDistance)
                    minDistance = distance;
            }

            // With no players, double.MaxValue converts to float positive infinity.
            return (float)minDistance;
        }

        public static BaseEntity FindClosestPlayer(Vector2 fromThisPos)
        {
            BaseEntity closestPlayer = null;
            double minDistance = double.MaxValue;
            List<BaseEntity> players = ManticoreEngine.GOM.Players;

            for (int i = 0; i < players.Count; i++)
            {
                double distance = Math.Sqrt(Math.Pow(fromThisPos.X - players[i].X, 2) + Math.Pow(fromThisPos.Y - players[i].Y, 2));
            
                // Strict less-than keeps the earlier player on ties; no players gives null.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestPlayer = players[i];
                }
            }

            return closestPlayer;
        }
    }
}
