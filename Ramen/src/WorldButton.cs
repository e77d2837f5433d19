using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Ramen.Objects.System.UI;
using Ramen.Objects;

namespace Ramen
{
    /// <summary>
    /// Tile button for one world. It draws a picture and a title child on the HUD layer and,
    /// when pressed, reports the matching WorldInfo to its parent list.
    /// </summary>
    public class WorldButton : Ramen.Objects.System.UI.UIButton
    {
        private WorldName mWorldName;
        private WorldImage mWorldImage;

        private string mWorldNameText;

        /*
         * Constructor
         */
        private WorldButton(string name, UIControl parent, string worldName, string animShortName)
            : base(name, parent, "WorldTile_set_a", animShortName)
        {
            // The raw world name is kept because DoPressedWork matches it against
            // WorldInfo.WorldName. The children get the same name with a suffix added to it.
            mWorldNameText = worldName;

            Sprite.PlayAnimation("WorldTile");

            mWorldImage = WorldImage.Instance("ImageForWorld", this, worldName);
            mWorldName = WorldName.Instance("NameForWorld", this, worldName);
            // The tile and its highlight skip the partition system, so they stay updated and drawn
            // however far the camera has moved.
            IgnorePartitionSystem = true;
            mSelectedHighlight.IgnorePartitionSystem = true;
        }

        /*
        * Builder
        */
        public static WorldButton Instance(string name, Ramen.Objects.System.UI.UIControl parent, string worldName)
        {
            return new WorldButton(name, parent, worldName, "WorldTile");
        }

        /*
         * Update
         */
        public override void Update(GameTime gameTime)
        {
            // call the parent
            base.Update(gameTime);

            // position the insides
            PropagatePosition();

            // update the insides
            UpdateInsides(gameTime);

            // render the insides.....
            RenderSubObjects();
        }

        private void UpdateInsides(GameTime gameTime)
        {
            mWorldImage.Update(gameTime);
            mWorldName.Update(gameTime);
        }

        private void RenderSubObjects()
        {
            ManticoreEngine.Renderer.DisplayList.AddObject(mWorldImage, Manticore.Graphics.DisplayList.Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mWorldName, Manticore.Graphics.DisplayList.Layer.HUD);
        }

        private void PropagatePosition()
        {
            // The highlight and both children take the tile's position first. WorldImage and
            // WorldName then apply their own offsets from it in their Update.
            mSelectedHighlight.Position = this.Position;

            mWorldImage.Position = this.Position;
            mWorldName.Position = this.Position;
        }

        /*
         * Pressing on a world tile tells the world list which WorldInfo is selected
         */
        public override void DoPressedWork()
        {
            // Both lists are searched, so a name found in the normal and the tutorial list is
            // selected twice and the tutorial entry wins. If no name matches, nothing is selected.
            base.DoPressedWork();

            // run through the list of worlds on file - find the matching one
            foreach (WorldInfo world in GameSession.Instance().WorldList.Worlds)
            {
                if (world.WorldName == this.mWorldNameText)
                {
                    (mParentControl as UIWorldList).SetSelectedWorld(world);
                }
            }

            // now run through all the tutorial worlds
            foreach (WorldInfo world in GameSession.Instance().TutorialWorldList.Worlds)
            {
                if (world.WorldName == this.mWorldNameText)
                {
                    (mParentControl as UIWorldList).SetSelectedWorld(world);
                }
            }
        }
    }
}
