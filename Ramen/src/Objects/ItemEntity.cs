/*
 * Level object for a pickup that copies its name, type and use script from the item template named
 * by the stub's ItemLink property. When an entity on the player team touches it, a Quest item
 * shows floating pickup text and runs its use script. Any item touched by a player-team entity is
 * then disposed.
 */
using System;
using Microsoft.Xna.Framework;
using Ramen;
using Manticore;
using Manticore.Level;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Graphics;


namespace Ramen.Objects
{
    public class ItemEntity : LevelObjectEntity
    {
        private const int ItemFadeTime = 55000;
        private const int ItemKillTime = 60000;

        /// <summary>
        /// These three fields are filled only when the stub carries ItemLink; otherwise they keep
        /// their defaults.
        /// </summary>
        private string mFriendlyName;
        private ItemXML.ItemType mItemType;
        private string mUseScript;

        public ItemEntity(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The template is resolved before base.Initialize runs. A missing ItemLink logs an error
        /// and skips base.Initialize, but the collision settings below are still applied.
        /// </summary>
        public override void Initialize(EntityStubXML stub)
        {
            if (stub.Properties.ContainsProperty("ItemLink"))
            {
                string item = stub.Properties["ItemLink"].Content;
                ItemXML template = ManticoreEngine.ITL.Find(item);
                this.mFriendlyName = template.FriendlyName;
                this.mItemType = template.Type;
                this.mUseScript = template.UseScript;
                base.Initialize(stub);
            }
            else
            {
                ManticoreEngine.Logger.LogError("Could not find Item Link for Entity: " + stub.EntityType);
            }

            mCollidePhysics.CollisionDetectOnly = true;
            // Zeroing the attack response force means a contact with the item carries no push.
            mCollidePhysics.CollisionResponse.AttackResponse.Force = Vector2.Zero;
        }

        public override void HandleCollisionWith(CollisionData collisionData, CollisionData.CollisionFlags collisionTypeFlags)
        {
            // Collisions with no source entity, or from any other team, are ignored and the item
            // stays.
            if (collisionData.SourceEntity != null && collisionData.SourceEntity.EntityTeam == Globals.PlayerTeam)
            {
                TextObject pickupText;
                // Only Quest items get text and a script. Other item types fall through and are
                // simply disposed.
                switch (mItemType)
                {
                    case ItemXML.ItemType.Quest:
                        pickupText = TextFactory.Instance().CreateFloatingItemPickupText(this.mFriendlyName, this.Position, Color.White);
                        Globals.HUDManager.AddText(pickupText, HUDManager.TextChannel.World);
                        // The last argument sets $_collidedEntity to the name of the entity that
                        // touched the item, so the script can act on it.
                        ManticoreEngine.GlobalScriptProcessor.LoadScript(
                            mUseScript,
                            false,
                            this,
                            "$_collidedEntity=" + collisionData.SourceEntity.Name);
                        break;
                }

                Dispose();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public string FriendlyName
        {
            get { return mFriendlyName; }
        }

        public ItemXML.ItemType Type
        {
            get { return mItemType; }
        }

        public string UseScript
        {
            get { return mUseScript; }
        }
    }
}
