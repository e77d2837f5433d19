/*
 * Plays a closing cinematic shot. A new background starts zoomed in at scale 3 and shrinks toward
 * screen size while the previous shot's background fades out beneath it. An episode title then
 * appears, and a final trigger starts fading the background and the title. KeyframeTriggered maps
 * the three keyframe triggers to the GoTo methods, which play sounds and start animations and
 * fades; the first two also set mCurrentState. UpdateScene dispatches on that state to the Do
 * method, which updates the sprites and adds them to the display list each frame. While the state
 * is None nothing is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Manticore;
using Manticore.Objects;
using Manticore.Graphics;

using CoreData2D;

using Ramen.Objects.System.Cinematic;

namespace Ramen.Objects.Cinematics
{
    public class Prologue_2_2 : Scene
    {
        /// <summary>
        /// A hundred times the growth rate of the previous shot, applied here as shrinking: a 16 ms
        /// frame removes 0.16 from the scale.
        /// </summary>
        const float ScaleRatePerMs = 0.01f;

        private enum KeyFrameIds
        {
            KF0, KF1, KF2,
        }
        private enum State
        {
            None, Unzoom, ShowEpisode, FadeOut
        }

        private State mCurrentState;

        SimpleSpriteEntity mBG_Scene;
        SimpleSpriteEntity mBG_OldFrame;
        SimpleSpriteEntity mEpisode_Title;

        public Prologue_2_2() : base(10000) { }

        public override void Initialize()
        {
            base.Initialize();

            mCurrentState = State.None;

            // Uses the same sprite as the previous shot's background, but without the custom
            // screen-size override. It is drawn on BG0, under the new scene.
            mBG_OldFrame = new SimpleSpriteEntity("Intro-F3_1");
            mBG_OldFrame.Position = ScreenInfo.GetCenterOfScreen();

            mBG_Scene = new SimpleSpriteEntity("Intro-F3_2");
            mBG_Scene.Position = ScreenInfo.GetCenterOfScreen();
            mBG_Scene.UseCustomSpriteSize = true;
            // Starting at 3, DoUnzoom shrinks the scale until it is no longer above 1.1.
            mBG_Scene.OverrideSpriteScale = 3f;
            mBG_Scene.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mBG_Scene.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;

            mEpisode_Title = new SimpleSpriteEntity("title_episode_1");
            mEpisode_Title.Position = ScreenInfo.GetPercentageOfScreen(0.5f, 0.75f);

            KeyframeTrigger kf0 = new KeyframeTrigger(0, (int)KeyFrameIds.KF0);
            KeyframeTrigger kf1 = new KeyframeTrigger(1750, (int)KeyFrameIds.KF1);
            KeyframeTrigger kf2 = new KeyframeTrigger(7000, (int)KeyFrameIds.KF2);

            AddTrigger(kf0);
            AddTrigger(kf1);
            AddTrigger(kf2);
        }

        protected override void KeyframeTriggered(int id)
        {
            switch ((KeyFrameIds)id)
            {
                case KeyFrameIds.KF0: GoToUnzoom(); break;
                case KeyFrameIds.KF1: GoToShowEpisode(); break;
                case KeyFrameIds.KF2: GoToFadeOut(); break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.Unzoom: DoUnzoom(gameTime); break;
                case State.ShowEpisode: DoShowEpisode(gameTime); break;
                case State.FadeOut: DoFadeOut(gameTime); break;
            }

        }

        private void GoToUnzoom()
        {
            mBG_Scene.Sprite.PlayAnimation("BG");
            mBG_OldFrame.Sprite.PlayAnimation("BG");
            mBG_OldFrame.Sprite.FadeOut(4f);

            ManticoreEngine.Sound.PlaySound("IntroEnd");
            ManticoreEngine.Sound.PlaySound("Sudden");
            mCurrentState = State.Unzoom;
        }

        private void DoUnzoom(GameTime gameTime)
        {
            // With 16 ms frames, eleven frames take 3 down to 1.24 and the twelfth gives 1.08. The
            // scale then stays at 1.08, because it is neither above 1.1 nor below 1. Only a last
            // step that overshoots below 1 is clamped back to 1 on the following frame.
            if (mBG_Scene.OverrideSpriteScale > 1.1f)
            {
                mBG_Scene.OverrideSpriteScale -= ScaleRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
            }
            else if (mBG_Scene.OverrideSpriteScale < 1f)
            {
                mBG_Scene.OverrideSpriteScale = 1f;
            }

            mBG_Scene.Update(gameTime);
            mBG_OldFrame.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG1);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_OldFrame, DisplayList.Layer.BG0);
        }


        private void GoToShowEpisode()
        {
            mEpisode_Title.Sprite.PlayAnimation("BG");
            ManticoreEngine.Sound.PlaySound("Sudden");
            mCurrentState = State.ShowEpisode;
        }

        /// <summary>
        /// The scale is no longer changed here, so the scene keeps whatever scale DoUnzoom left it
        /// at. The title is drawn on the HUD layer, above both backgrounds.
        /// </summary>
        private void DoShowEpisode(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mBG_OldFrame.Update(gameTime);
            mEpisode_Title.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mEpisode_Title, DisplayList.Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG1);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_OldFrame, DisplayList.Layer.BG0);
        }

        private void GoToFadeOut()
        {
            mBG_Scene.Sprite.FadeOut(1f);
            mEpisode_Title.Sprite.FadeOut(1f);
        }

        private void DoFadeOut(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mEpisode_Title.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mEpisode_Title, DisplayList.Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG1);
        }
    }
}
