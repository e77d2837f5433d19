using CoreData2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Objects;

namespace Manticore.Graphics
{
	/// <summary>
	/// Draws the world layers into an offscreen target that can be reused across frames, then draws
	/// that target and the HUD to the back buffer.
	/// </summary>
	public class Renderer
	{								
		#region Member Variables
		private Point					mScreenSize;
		private bool					mFullScreen;
		private SpriteBatch				mSpriteBatch;
		private GraphicsDeviceManager	mGDM;
		private RenderTarget2D			mRenderTarget;
		private Texture2D				mRenderTargetBuffer;
		private DisplayList				mDisplayList;
		private bool					mDoNotUpdateTargetBuffer;
		private bool					mDoRenderTheTarget;

		private bool				mDeferRenderingThisFrame;
		#endregion

		#region C'tor
		public Renderer( int screenWidth, int screenHeight, bool fullscreen, GraphicsDeviceManager gdm )
		{
			// Set the general screen properties
			mScreenSize.X = screenWidth;
			mScreenSize.Y = screenHeight;
			mFullScreen = fullscreen;
			mGDM = gdm;
			mRenderTargetBuffer = null;

			// New logic for clearing the frame buffer (by default clear it)
			// basically, we can save time if we have a static scene and just keep redrawing
			// the render target. Wait until the scene is dirty and force an update,
			// then keep rendering the previous target until its dirtied again		
			mDoRenderTheTarget = true;
			mDoNotUpdateTargetBuffer = false;
			mDeferRenderingThisFrame = false;
		}
		#endregion

		#region Initialize Method
		public void Initialize( bool applyChanges )
		{
			// Setup the graphics device (Setup VSYNC by default)
			mGDM.SynchronizeWithVerticalRetrace = true;
			mGDM.PreferredBackBufferWidth = mScreenSize.X;
			mGDM.PreferredBackBufferHeight = mScreenSize.Y;
			// Apply the fullscreen flag given to the constructor.
			mGDM.IsFullScreen = mFullScreen;
			if ( applyChanges ) 
				mGDM.ApplyChanges();

			// Create the render target (for raw world rendering with no adjustment)
			mRenderTarget = new RenderTarget2D( mGDM.GraphicsDevice, mScreenSize.X, mScreenSize.Y, false, mGDM.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8 );

			// Create the display list and other member objects
			mDisplayList = new DisplayList();
			// Initialize must run before RenderScene, since the display list and the batch are
			// created here.
			mSpriteBatch = new SpriteBatch( mGDM.GraphicsDevice );
		}
		#endregion

		/// <summary>
		/// Skips the world redraw for the next RenderScene only; the previous target is shown
		/// again.
		/// </summary>
		public void SetFrameDeferral()
		{
			mDeferRenderingThisFrame = true;
		}

		#region RenderScene Method
		public void RenderScene()
		{
			Vector2 drawPoint = Vector2.Zero;

			// When the redraw is skipped the target keeps its earlier contents, so a static scene
			// costs only the blit and the HUD.
			if ( !mDoNotUpdateTargetBuffer && !mDeferRenderingThisFrame)
			{
				// Turn on the render target and clear it every frame
				mGDM.GraphicsDevice.SetRenderTarget( mRenderTarget );
				mGDM.GraphicsDevice.Clear( ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0 );

				// Alpha Blend is required for tiles
				mSpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend );

				// Draw all the renderable objects in the DisplayList render target (not including the HUD)
				for ( int i = 0; i < mDisplayList.LayerCount - 1; i++ )
				{
					for ( int j = 0; j < mDisplayList[i].Count; j++ )
					{
						CoreObject obj = mDisplayList[i][j];

						// Calculate the draw point with (0,0 as origin)
						drawPoint.X = obj.Position.X - ManticoreEngine.Camera.LocationF.X;
						drawPoint.Y = obj.Position.Y - ManticoreEngine.Camera.LocationF.Y;

						// Have the object draw itself
						obj.Draw( drawPoint );
					}
				}

				// Done rendering! End the SpriteBatch with this level
				mSpriteBatch.End();

				// Switch back to the back buffer
				mGDM.GraphicsDevice.SetRenderTarget( null );							

				// Copy the buffers
				mRenderTargetBuffer = mRenderTarget;
			}

			// Starting rending to the frame buffer (on a new chainable SpriteBatch)
			// Alpha Blend is required for tiles
			mSpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend );

			// Draw the render target (if needed)
			if ( mDoRenderTheTarget )
				mSpriteBatch.Draw( mRenderTargetBuffer, Vector2.Zero, Color.White );

			// Draw the HUD over the render target and current frame buffer
			for ( int i = 0; i < mDisplayList[DisplayList.Layer.HUD].Count; i++ )
			{
				CoreObject obj = mDisplayList[DisplayList.Layer.HUD][i];
				// HUD positions are also offset by the camera, so they are in world coordinates.
				drawPoint.X = obj.Position.X - ManticoreEngine.Camera.LocationF.X;
				drawPoint.Y = obj.Position.Y - ManticoreEngine.Camera.LocationF.Y;

				// Have the object draw itself
				obj.Draw( drawPoint );		
			}		
			
			// Done rendering! End the SpriteBatch with this level
			mSpriteBatch.End();														

			// Rendering deferral only happens for 1 frame, turn it off once the scene is drawn
			if ( mDeferRenderingThisFrame )
				mDeferRenderingThisFrame = false;
		}

		#endregion

		#region Accessors
		public DisplayList DisplayList
		{
			get { return mDisplayList; }
		}

		public SpriteBatch Sprite
		{
			get { return mSpriteBatch; }
		}

		public Point ScreenSize
		{
			get { return mScreenSize; }
			set { mScreenSize = value; }
		}

		public Texture2D FrameBufferNoHUD
		{
			get { return mRenderTargetBuffer; }
		}

		public bool DoRenderTheTarget
		{
			get { return mDoRenderTheTarget; }
			set { mDoRenderTheTarget = value; }
		}

		public bool DoNotUpdateRenderTarget
		{
			get { return mDoNotUpdateTargetBuffer; }
			set { mDoNotUpdateTargetBuffer = value; }
		}
		#endregion
	}
}
