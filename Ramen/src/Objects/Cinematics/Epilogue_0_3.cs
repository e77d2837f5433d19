 
/*
 * Plays a timed cutscene in which a star spins across the screen, a helicopter carries cargo in
 * from the left and drops it with a flash, then the background fades out. Initialize builds every
 * sprite and registers five keyframe triggers at 100, 500, 3000, 4000 and 6700, passed to the base
 * Scene. When the base class fires a trigger, KeyframeTriggered calls the matching GoTo method,
 * which sets up sprites and sound and switches mCurrentState. UpdateScene then sends each update
 * to the Do method for that state, which moves sprites by elapsed milliseconds and re-adds the
 * sprites that state shows to the display list.
 */
using Manticore;
using Manticore.Graphics;
using Manticore.Objects;

 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Ramen.Objects.System.Cinematic;

namespace Ramen.Objects.Cinematics
{
    public class Epilogue_0_3 : Scene
    {
        /// <summary>
        /// Rates are multiplied by the frame's elapsed milliseconds; at a 16 ms frame the star
        /// advances 17.6 units and turns 0.2, and the helicopter moves 13.6.
        /// </summary>
        private const float StarRotationRatePerMs = 0.0125f;
        private const float StarMovementSpeedPerMs = 1.1f;
        private const float HeliMovementSpeedPerMs = 0.85f;
        private const float HeliMovementSpeed2PerMs = 1.0f;
        private const float CargoDropSpeedPerMs = 0.075f;
        private const float HeliClimbRatePerMs = 0.1f;
        
        /// <summary>
        /// One value per phase; None is the state before the first keyframe, when UpdateScene draws
        /// nothing.
        /// </summary>
        private enum State
        {
            None,
            FadeIn,
            FlyingStar,
            HeliFlyIn,
            DropCargo,
            FadeOut
        };

        State mCurrentState;

        /// <summary>
        /// Cast to int when the triggers are made and cast back in KeyframeTriggered, so each id
        /// maps to one GoTo method.
        /// </summary>
        private enum KeyFrameIds
        {
            KF0,
            KF1,
            KF2,
            KF3,
            KF4
        };

        private SimpleSpriteEntity mBG_Scene;
        private SimpleSpriteEntity mBG_WhiteFlash;
        private SimpleSpriteEntity mStrikeFlash;
        private SimpleSpriteEntity mFlyingStar;
        private SimpleSpriteEntity mHeli;
        private SimpleSpriteEntity mCargo;

        /// <summary>
        /// The base Scene receives 7700, which is later than the last trigger at 6700.
        /// </summary>
        public Epilogue_0_3()
            : base(7700)
        {
        }


        public override void Initialize()
        {
            base.Initialize();
            // Starting in None keeps UpdateScene idle until the trigger at 100 moves the scene to
            // FadeIn.
            mCurrentState = State.None;
            // Make BG
            mBG_Scene = new SimpleSpriteEntity("Outro-F3");
            mBG_Scene.Position = Vector2.Zero;
            
            mFlyingStar = new SimpleSpriteEntity("Outro-F3_element");
            mFlyingStar.Sprite.PlayAnimation("star");
            // The star, helicopter and cargo all start at x 0 and half screen height; their GoTo
            // methods later shift them 512 units to the left so they enter from off screen.
            mFlyingStar.Position = ScreenInfo.GetPercentageOfScreen(0, 0.5f);

            mHeli = new SimpleSpriteEntity("Outro-F3_element");
            mHeli.Sprite.PlayAnimation("heli");
            mHeli.Position = ScreenInfo.GetPercentageOfScreen(0, 0.5f);

            mCargo = new SimpleSpriteEntity("Outro-F3_element");
            mCargo.Sprite.PlayAnimation("noodles");
            mCargo.Position = ScreenInfo.GetPercentageOfScreen(0, 0.5f);

            // White Flash
            mBG_WhiteFlash = new SimpleSpriteEntity("UI_set_a");
            mBG_WhiteFlash.Sprite.PlayAnimation("White");
            mBG_WhiteFlash.UseCustomSpriteSize = true;
            mBG_WhiteFlash.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mBG_WhiteFlash.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;
            mBG_WhiteFlash.Position = Vector2.Zero;

            // A full-width strip 3 units tall, placed just below mid-screen at 51% of the height.
            mStrikeFlash = new SimpleSpriteEntity("UI_set_a");
            mStrikeFlash.Sprite.PlayAnimation("White");
            mStrikeFlash.UseCustomSpriteSize = true;
            mStrikeFlash.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mStrikeFlash.OverrideSpriteHeight = 3;
            mStrikeFlash.Position = ScreenInfo.GetPercentageOfScreen(0, 0.51f);

            KeyframeTrigger kf0 = new KeyframeTrigger(100, (int)KeyFrameIds.KF0);
            KeyframeTrigger kf1 = new KeyframeTrigger(500, (int)KeyFrameIds.KF1);
            KeyframeTrigger kf2 = new KeyframeTrigger(3000, (int)KeyFrameIds.KF2);
            KeyframeTrigger kf3 = new KeyframeTrigger(4000, (int)KeyFrameIds.KF3);
            KeyframeTrigger kf4 = new KeyframeTrigger(6700, (int)KeyFrameIds.KF4);

            AddTrigger(kf0);
            AddTrigger(kf1);
            AddTrigger(kf2);
            AddTrigger(kf3);
            AddTrigger(kf4);
        }

        protected override void KeyframeTriggered(int id)
        {
            // Ids that match no case are ignored.
            switch ((KeyFrameIds)id)
            {
                case KeyFrameIds.KF0:
                    GoToFadeIn();
                    break;
                case KeyFrameIds.KF1:
                    GoToFlyingStar();
                    break;
                case KeyFrameIds.KF2:
                    GoToHeliFlyIn();
                    break;
                case KeyFrameIds.KF3:
                    GoToDropCargo();
                    break;
                case KeyFrameIds.KF4:
                    GoToFadeOut();
                    break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.FadeIn:
                    DoFadeIn(gameTime);
                    break;
                case State.FlyingStar:
                    DoFlyingStar(gameTime);
                    break;
                case State.HeliFlyIn:
                    DoHeliFlyIn(gameTime);
                    break;
                case State.DropCargo:
                    DoDropCargo(gameTime);
                    break;
                case State.FadeOut:
                    DoFadeOut(gameTime);
                    break;
            }
        }

        /// <summary>
        /// The background animation is chosen here rather than in Initialize, and alpha is set to 0
        /// first so the fade starts from invisible.
        /// </summary>
        private void GoToFadeIn()
        {
            mBG_Scene.Sprite.PlayAnimation("BG");
            mBG_Scene.Sprite.Alpha = 0;
            mBG_Scene.Sprite.FadeIn(6.0f);
            
            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
        }

        /// <summary>
        /// The star is pushed 512 left of where it stands, so calling this twice would start it
        /// further off screen.
        /// </summary>
        private void GoToFlyingStar()
        {
            mFlyingStar.X -= 512;
            ManticoreEngine.Sound.PlaySound("Cine_NinjaStarFly");
            mCurrentState = State.FlyingStar;
        }

        /// <summary>
        /// The background is updated and re-added here, as in every state, so it stays on BG0 under
        /// the moving sprites.
        /// </summary>
        private void DoFlyingStar(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mFlyingStar.Rotation += gameTime.ElapsedGameTime.Milliseconds * StarRotationRatePerMs;
            mFlyingStar.X += gameTime.ElapsedGameTime.Milliseconds * StarMovementSpeedPerMs;
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mFlyingStar, DisplayList.Layer.BG1);
        }

        private void GoToHeliFlyIn()
        {
            // Helicopter and cargo get the same shift and, in DoHeliFlyIn, the same speed, so the
            // cargo keeps its place relative to the helicopter.
            mHeli.X -= 512;
            mCargo.X -= 512;
            ManticoreEngine.Sound.PlaySound("Cine_HeliPan");
            mCurrentState = State.HeliFlyIn;
        }

        private void DoHeliFlyIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mHeli.X += HeliMovementSpeedPerMs * gameTime.ElapsedGameTime.Milliseconds;
            mCargo.X += HeliMovementSpeedPerMs* gameTime.ElapsedGameTime.Milliseconds;
            mHeli.Update(gameTime);
            mCargo.Update(gameTime);
            
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHeli, DisplayList.Layer.BG1);
            ManticoreEngine.Renderer.DisplayList.AddObject(mCargo, DisplayList.Layer.BG1);
        }

        /// <summary>
        /// Both flash sprites begin fading here; they are first drawn in DoDropCargo, so they
        /// appear only in this phase.
        /// </summary>
        private void GoToDropCargo()
        {
            mBG_WhiteFlash.Sprite.FadeOut(5);
            mStrikeFlash.Sprite.FadeOut(3);
            ManticoreEngine.Sound.PlaySound("RopeSnap");
            mCurrentState = State.DropCargo;
        }

        private void DoDropCargo(GameTime gameTime)
        {
            // Both move right at 1.0 per ms; the helicopter's Y shrinks, moving it up the screen,
            // while the cargo's Y grows, so at 16 ms they separate by 1.6 + 1.2 = 2.8 units per
            // frame.
            mHeli.X += HeliMovementSpeed2PerMs * gameTime.ElapsedGameTime.Milliseconds;
            mHeli.Y -= HeliClimbRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
            mCargo.X += HeliMovementSpeed2PerMs * gameTime.ElapsedGameTime.Milliseconds;
            mCargo.Y += CargoDropSpeedPerMs * gameTime.ElapsedGameTime.Milliseconds;
     
            mBG_Scene.Update(gameTime);
            mHeli.Update(gameTime);
            mCargo.Update(gameTime);
            mBG_WhiteFlash.Update(gameTime);
            mStrikeFlash.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHeli, DisplayList.Layer.BG1);
            ManticoreEngine.Renderer.DisplayList.AddObject(mCargo, DisplayList.Layer.BG1);
            // The strike strip goes on Main and the white flash on MainPlus, above the helicopter
            // and cargo on BG1.
            ManticoreEngine.Renderer.DisplayList.AddObject(mStrikeFlash, DisplayList.Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_WhiteFlash, DisplayList.Layer.MainPlus);
        }

        /// <summary>
        /// From here on only the background is drawn; the helicopter, cargo and flashes are no
        /// longer added to the display list.
        /// </summary>
        private void GoToFadeOut()
        {
            mBG_Scene.Sprite.FadeOut(4.0f);
            mCurrentState = State.FadeOut;
        }

        private void DoFadeOut(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
        }
    }
}
