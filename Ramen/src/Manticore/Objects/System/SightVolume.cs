using Microsoft.Xna.Framework;
using Ramen;
using Manticore;
using Manticore.Level;
using Manticore.Objects;
using static Manticore.Graphics.DisplayList;

using CoreData2D;

namespace Manticore.Objects.System
{
  /// <summary>
  /// Sight cone for a host entity; it only detects overlap and never moves or pushes what it
  /// touches.
  /// </summary>
  public class SightVolume : Ramen.Objects.LevelObjectEntity
  {
    public enum ConeSize { Small, Medium, Large }

    private const string ConeSizeSmall_Idle_AnimName = "Cone_Small_Idle";
    private const string ConeSizeMedium_Idle_AnimName = "Cone_Medium_Idle";
    private const string ConeSizeLarge_Idle_AnimName = "Cone_Large_Idle";
    private const string ConeSizeEntityName = "OBJECT_Cone";

    private EntityHandle mHost;
    private ConeSize mConeSize;

    public SightVolume(string entityName) : base("sightVol_for_" + entityName) { }

    public void Initialize(ConeSize size, EntityHandle host)
    {
      // If the cone stub is missing, only an error is logged and the volume stays uninitialized.
      EntityStubXML data = ManticoreEngine.ETL.Find(ConeSizeEntityName);
      if (data != null)
      {
        mHost = host;

        Initialize(data);
        mNoGOMUpdate = true;
        mIgnorePartitionCulling = true;
        EntityTeam = Ramen.Globals.SightTeam;
        // Zero force so touching the cone does not knock entities back.
        mCollidePhysics.CollisionResponse.AttackResponse.Force = Vector2.Zero;

        mCollidePhysics.CollisionDetectOnly = true;
        mFacingDirection = Direction.Up;

        // SightVolume units will NOT move. Thus, the GOM will not place them in their appropriate partitions automatically.
        // Instead, GOM.AddEntityToPartitions must be manually called immediately after creation, positioning, and rotating
        // of the sight volume. In addition, the above line "mNoGOMUpdate" must be set to true in order to prevent the 
        // volume from being processed and thus artificially placed in the wrong partition.

        RenderLayer = Layer.Main;
        mConeSize = size;
        switch (size)
        {
          case ConeSize.Small:
            mSprite.PlayAnimation(ConeSizeSmall_Idle_AnimName);
            break;
          case ConeSize.Medium:
            mSprite.PlayAnimation(ConeSizeMedium_Idle_AnimName);
            break;
          case ConeSize.Large:
            mSprite.PlayAnimation(ConeSizeLarge_Idle_AnimName);
            break;
          default:
            ManticoreEngine.Logger.LogError("Somehow, cone size was unspecified");
            break;
        }
      }
      else
      {
        ManticoreEngine.Logger.LogError("Could not load Sight Volume cone");
      }
    }

    /// <summary>
    /// Cheap rectangle test first; the exact box intersection only runs when the rectangles
    /// overlap.
    /// </summary>
    public bool IsOverlappingVolume(BaseEntity entity)
    {
      return entity.BoundingBoxForParition.Intersects(mCollidePhysics.AttackBox.BoundingBoxAsRect) &&
             Boxagon2D.Intersects(mCollidePhysics.AttackBox, entity.Collision.HitBox);
    }

    /// <summary>
    /// Added to the display list here because it is kept out of the GOM update.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
      ManticoreEngine.Renderer.DisplayList.AddObject(this, RenderLayer);
    }
  }
}
