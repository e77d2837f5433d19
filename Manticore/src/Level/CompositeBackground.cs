/*
 * Builds a layered background from its XML description and updates it each frame. CreateCBGFromXML
 * must run before Update. It asks the XML to sort its layers, then creates one layer object per
 * XML layer in that order, each built with the same level object manager, and replaces any earlier
 * list. Update walks that list and forwards the game time and viewport only to layers whose scroll
 * mode is Static. The controller is only stored and returned here.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Manticore.Level
{
    /// <summary>
    /// Defines the visual background made up for a list of layers
    /// </summary>
    public class CompositeBackground
    {
        #region Members
        List<CompositeBackgroundLayer> mLayers;
        CompositeBackgroundController mController;
        #endregion

        #region Constructors
        public CompositeBackground()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Reset CBG to initial state
        /// </summary>
        public void CreateCBGFromXML(CompositeBackgroundXML cbgxml, ILevelObjectManager manager)
        {
            cbgxml.SortLayers();

            mLayers = new List<CompositeBackgroundLayer>();
            for (int i = 0; i < cbgxml.Layers.Count; ++i)
            {
                CompositeBackgroundLayer cbgLayer = new CompositeBackgroundLayer();
                cbgLayer.CreateCBGLayerFromXML(cbgxml.Layers[i], manager);
                mLayers.Add(cbgLayer);
            }
        }

        /// <summary>
        /// If this runs before CreateCBGFromXML, mLayers is still null and the loop throws; layers
        /// in any mode other than Static are skipped.
        /// </summary>
        public void Update(GameTime gameTime, Rectangle viewport)
        {
            for (int i = 0; i < mLayers.Count; ++i)
            {
                if (mLayers[i].ScrollingMode == CompositeBackgroundLayer.ScrollMode.Static)
                {
                    mLayers[i].Update(gameTime, viewport);
                }
            }
        }
        #endregion

        #region Properties
        public List<CompositeBackgroundLayer> Layers
        {
            get { return mLayers; }
        }

        public CompositeBackgroundController Controller
        {
            get { return mController; }
            set { mController = value; }
        }
        #endregion
    }
}
