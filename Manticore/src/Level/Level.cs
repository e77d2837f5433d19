/*
 * Builds a runtime Level from a level XML file and hands its content to the engine along the way.
 * Load reads the file, sizes the level in pixels and initializes the GOM to that size. It then
 * feeds tiles, surfaces, entities, metadata regions and an optional composite background to the
 * given ILevelObjectManager, in that order. The returned Level keeps only the size, bounds, name,
 * load script and file name; everything else lives in the manager and the engine singletons.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CoreData2D;
using Manticore.Graphics;
using Manticore.Objects;
using Manticore.Physics;

namespace Manticore.Level
{
	public class Level
	{
		private int				mWidth			= 0;
		private int				mHeight			= 0;
		private Rectangle		mLevelBounds	= new Rectangle(0, 0, 0, 0);
		private string			mLevelName; 
		private string			mLoadScript;
		private string			mLevelFile;

		#region C'tor
		public Level()
		{
		}
		#endregion

		/// <summary>
		/// Returns null both when LevelXML.Load yields null and when any step throws. The exception
		/// is logged and swallowed, so callers must check for null. Anything already handed to the
		/// manager or the GOM before a failure is left in place.
		/// </summary>
		public static Level Load( string levelFile, ILevelObjectManager manager )
		{
			///////////////////////////////////////////////////////
			// Load the level info into our LevelRoot structure
			try
			{
				LevelXML lXML = LevelXML.Load( levelFile );
				if ( lXML != null )
				{
					Level level = new Level();
					// The XML stores sizes in cells, and they are converted to pixels here. For
					// example, 40 by 30 cells with a CellSize of 32 give a 1280 by 960 pixel level
					// and bounds.
					level.PixelWidth = lXML.Width * Globals.CellSize;
					level.PixelHeight = lXML.Height * Globals.CellSize; 
					level.Bounds = new Rectangle( 0, 0, level.PixelWidth, level.PixelHeight );
					level.Name = lXML.Name;
					level.LoadScript = lXML.LoadScript;

					// Setup the GOM (Game Object Manager)
					ManticoreEngine.GOM.Initialize( level.PixelWidth, level.PixelHeight );

					// We don't support dynamic caching yet
					ManticoreEngine.GOM.DynamicCache = false;

					// hack to prevent loading issues
					// tell CoreData2D where to look for files
					CoreData2D.PathSettings.GraphicsSpriteSheetsPath = @"Graphics/Surfaces/";
					PathSettings.GraphicsSpriteSheetsPathWithContentRoot =  System.IO.Path.Combine( @"Content/", @"Graphics/Surfaces/" );
					// Tiles must be converted while the sprite sheet path points at the surfaces
					// folder, and surfaces only after it is switched back. The order of these path
					// changes and loops therefore matters.
					foreach( TileStubXML tile in lXML.TileGraphics )
					{
						manager.AddTile( tile.ConvertToTile() );
					}

					// hack to prevent loading issues
					// tell CoreData2D where to look for files
					CoreData2D.PathSettings.GraphicsSpriteSheetsPath = @"Graphics/";
					PathSettings.GraphicsSpriteSheetsPathWithContentRoot =  System.IO.Path.Combine( @"Content/", @"Graphics/" );
					foreach ( SurfaceStubXML surface in lXML.SurfaceData )
					{
						manager.AddSurface( surface.ConvertToSurface() );
					}

					foreach ( EntityStubXML entityLoadData in lXML.Entities )
					{
						// Find the type in the ETL and if it exists, then transfer the registered delegate
						if ( ManticoreEngine.ETL.Contains( entityLoadData.EntityType ) )
							entityLoadData.DST = ManticoreEngine.ETL.Find( entityLoadData.EntityType ).DST;

						// Entities whose type is not registered are still added, just without a
						// DST delegate.
						manager.AddEntity( entityLoadData );
					}

					// Metadata loading is always bracketed by these two calls, even when the file
					// has no metadata regions.
					manager.StartingMetadataLoad( lXML.Width, lXML.Height );
					if ( lXML.Metadata != null )
					{
						foreach ( MetadataRegionXML mdr in lXML.Metadata )
						{
							MetadataRegion extMR = new MetadataRegion();
							extMR.Initialize( mdr );
							
							manager.AddMetadata( extMR );
						}
					}
					manager.DoneLoadingMetadata();
					if ( lXML.CBGName != null )
					{
						string cbgPath = System.IO.Path.Combine( @"Content/World/", lXML.CBGName );
						// A missing background file is logged but does not fail the load; the
						// level is still returned, without a background.
						if ( System.IO.File.Exists( cbgPath ) )
						{
							CompositeBackgroundXML cbgData = CompositeBackgroundXML.Load( cbgPath );
							CompositeBackground cbg = new CompositeBackground();

							cbg.CreateCBGFromXML( cbgData, manager );
							manager.SetBackground( cbg );
						}
						else
						{
							ManticoreEngine.Logger.LogError( "Could not load CBG: " + cbgPath );
						}
					}

					// Clean up the level file and return it without the load path
					level.LevelFile = System.IO.Path.GetFileName(levelFile);

					return level;
				}
			}
			catch ( Exception e )
			{
				ManticoreEngine.Logger.LogError( "Failed to load level: " + e.Message );
				ManticoreEngine.Logger.LogEx( e );
			}


			return null;
		}

		public string Name
		{
			get { return mLevelName; }
			set { mLevelName = value; }
		}

		public Rectangle Bounds
		{
			get { return mLevelBounds; }
			set { mLevelBounds = value; }
		}

		public int PixelWidth
		{
			get { return mWidth; }
			set { mWidth = value; }
		}

		public int PixelHeight
		{
			get { return mHeight; }
			set { mHeight = value; }
		}

		public string LoadScript
		{
			get { return mLoadScript; }
			set { mLoadScript = value; }
		}

		public string LevelFile
		{
			get { return mLevelFile; }
			set { mLevelFile = value; }
		}
	}
}
