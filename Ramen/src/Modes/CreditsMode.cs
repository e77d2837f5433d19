/*
 * Runs the end-credits screen: a block of credits text scrolls upward over a backdrop while three
 * sprites pace along a platform beside a sleeping guard. Initialize builds every entity, starts
 * the music and begins fading out a black overlay. Execute is then called each frame to read
 * input, move the sprites, update each entity and queue it on the renderer's display list. Holding
 * A speeds mCoCo up on top of its normal walk, and B returns to the title screen. Buttons are
 * sampled once on entry so a button already held then does not act immediately.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using static Manticore.Graphics.DisplayList;
using Manticore.Objects;
using Ramen.Objects;
using Manticore;
using Manticore.Objects.System;
using Manticore.Level;
using Manticore.Physics;

namespace Ramen.Modes
{
    public class CreditsMode : GameMode
    {
        /// <summary>
        /// Kept verbatim, with inner quotes doubled; blank lines and indentation are part of the
        /// layout, so editing them changes the spacing as the text scrolls.
        /// </summary>
        const string CreditsRoll = @"Ramen Ninja : Enter the Ramen

Design
    Alex Morrow

Programming
    Sam Fielding
    Alex Morrow

Artists
    Sam Fielding
    Alex Morrow

Sound
    Sam Fielding
    Alex Morrow
    freesound.org / Creative Commons
        echocrafter / 17548
        lowhum / 41171
        pixelclank / 60010
        woodsy42 / 97666
        glassnote / 73705

Testing
    Chris Harlan
    Lee Norwood
    Kit Alder
    Dana Brookfield
    Jamie Morrow
    Rory Vance
    Morgan Pell
    Casey Reyes
    Pat ""Shadow"" Quill
    

Special Thanks To
    Dana for the sneaking
    Jamie Morrow
    Robin Vale (for not murdering Sam)
    




*bytelanternworks
Copyright 2011


Thanks for playing!";


        /// <summary>
        /// Pixels the credits rise per elapsed millisecond: a 16 ms frame moves 16 * 0.015 = 0.24
        /// px, about 14 px a second at 60 frames per second.
        /// </summary>
        const float TextSpeedPerMs = 0.015f;

        /// <summary>
        /// Shared Y coordinate for the three walking sprites.
        /// </summary>
        const float PlatformHeight = 595f;
        /// <summary>
        /// UpdateMovement turns a walker around once its X passes either bound; -64 lies left of X
        /// = 0.
        /// </summary>
        const float RightSideBounds = 1344f;
        const float LeftSideBounds = -64f;
        /// <summary>
        /// Walk rates are per millisecond: in a 16 ms frame mNinjaA moves 0.8 px, mNinjaB 1.6 px
        /// and mCoCo 0.96 px.
        /// </summary>
        const float NinjaAMoveRate = 0.05f;
        const float NinjaBMoveRate = 0.1f;
        const float CoCoMoveRate = 0.06f;
        /// <summary>
        /// Upper limit of mRunRate, measured in pixels per frame rather than per millisecond.
        /// </summary>
        const float CoCoMaxSpeed = 10f;

        SimpleSpriteEntity mFadeBlock;
        SimpleSpriteEntity mBackdrop;
        SimpleSpriteEntity mScenery;
        TextObject mTxtCreditsRoll;

        SimpleSpriteEntity mCoCo;
        SimpleSpriteEntity mNinjaA;
        SimpleSpriteEntity mNinjaB;
        SimpleSpriteEntity mGuard;
        SimpleSpriteEntity mSleepEmote;

        /// <summary>
        /// False when B was held on entry; the next B seen then only sets this, and a later B press
        /// leaves the mode.
        /// </summary>
        bool mCanExit;

        // Makes CoCo run when player is holding down A.
        bool mMakeCoCoRun;

        /// <summary>
        /// Extra pixels mCoCo moves each frame. While A is held it grows by 0.1 per frame up to 10,
        /// which takes 100 frames from rest. Otherwise it shrinks by 0.2 per frame to 0, which
        /// takes 50 frames from full speed.
        /// </summary>
        float mRunRate;

        public CreditsMode()
            : base("CreditsMode")
        {
        }

        public override void Initialize(object[] args)
        {
            base.Initialize(args);

            // Full-screen black overlay sized to the renderer's screen; it fades out once
            // Initialize finishes and is drawn on the HUD layer only while still visible.
            mFadeBlock = new SimpleSpriteEntity("UI_set_a");
            {
                mFadeBlock.Sprite.PlayAnimation("Black");
                mFadeBlock.UseCustomSpriteSize = true;
                mFadeBlock.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
                mFadeBlock.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;
                mFadeBlock.Position = Vector2.Zero;
            }

            mBackdrop = new SimpleSpriteEntity("Title_BG_0");
            {
                mBackdrop.Sprite.PlayAnimation("BG");
                mBackdrop.Position = Vector2.Zero;
            }

            mScenery = new SimpleSpriteEntity("CreditsScene");
            {
                mScenery.Sprite.PlayAnimation("Idle");
                mScenery.Position = new Vector2(0, 721);
            }

            // Text Position at: BOTTOM
            mTxtCreditsRoll = TextFactory.Instance().CreateCreditsText(CreditsRoll, new Vector2(128f, 550f), Color.White);

            mNinjaA = new SimpleSpriteEntity("player_set_a");
            {
                mNinjaA.Sprite.PlayAnimation("SneakRight");
                mNinjaA.Position = new Vector2(0, PlatformHeight);
                mNinjaA.Facing = BaseEntity.Direction.Right;
            }

            // Plays a right-walking animation while facing left, so it first walks toward
            // LeftSideBounds before turning.
            mNinjaB = new SimpleSpriteEntity("player_set_a");
            {
                mNinjaB.Sprite.PlayAnimation("WalkRight");
                mNinjaB.Position = new Vector2(50, PlatformHeight);
                mNinjaB.Facing = BaseEntity.Direction.Left;
            }

            mCoCo = new SimpleSpriteEntity("player_set_a");
            {
                mCoCo.Sprite.PlayAnimation("CocoWalk");
                mCoCo.Position = new Vector2(350, PlatformHeight);
                mCoCo.Facing = BaseEntity.Direction.Left;
            }

            mGuard = new SimpleSpriteEntity("SecurityGuardAllFrames");
            {
                mGuard.Sprite.PlayAnimation("Sleep");
                mGuard.Position = new Vector2(715f, 579f);
                mGuard.Facing = BaseEntity.Direction.Right;
            }

            mSleepEmote = new SimpleSpriteEntity("entity_icons");
            {
                mSleepEmote.Sprite.PlayAnimation("ZZZs");
                // Offset from the guard's position once here; the guard is never moved, so the
                // icon stays over it.
                mSleepEmote.Position = new Vector2(mGuard.Position.X + 45f, mGuard.Position.Y - 75f);
                mSleepEmote.Facing = BaseEntity.Direction.Right;
            }

            // Pressed_B is read on entry so a B press carried over from the previous screen cannot
            // exit at once.
            mCanExit = !GameSession.Instance().GetPrimarySession().Controller.State.Pressed_B;
            mMakeCoCoRun = !GameSession.Instance().GetPrimarySession().Controller.State.Pressed_A;

            ManticoreEngine.Sound.PlaySound("StartScreenMusic", 0f, false, SoundManager.PlayType.None);
            // The black overlay fades over 1.5 in FadeOut's units, revealing the scene.
            mFadeBlock.Sprite.FadeOut(1.5f);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        /// <summary>
        /// Moves the sprite by moveDelta in its facing direction and flips the facing once past a
        /// bound; sprites facing any other way stay still. Example: X = 1343.5 facing right with
        /// delta 0.8 gives 1344.3 &gt; 1344, so the sprite turns left and moves back on the next
        /// call.
        /// </summary>
        private void UpdateMovement(SimpleSpriteEntity sprite, float moveDelta)
        {
            if (sprite.Facing == BaseEntity.Direction.Right)
            {
                sprite.X += moveDelta;
                if (sprite.X > RightSideBounds)
                {
                    sprite.Facing = BaseEntity.Direction.Left;
                }
            }
            else if (sprite.Facing == BaseEntity.Direction.Left)
            {
                sprite.X -= moveDelta;
                if (sprite.X < LeftSideBounds)
                {
                    sprite.Facing = BaseEntity.Direction.Right;
                }
            }
        }

        /// <summary>
        /// Order per frame: session and sound update, then input, then movement, then entity
        /// updates, then draw queueing. HandleInput runs first, so mMakeCoCoRun reflects this
        /// frame's A state.
        /// </summary>
        public override void Execute(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Execute(gameTime);
            GameSession.Instance().Update();
            ManticoreEngine.Sound.Update(gameTime);

            HandleInput();

            // Milliseconds is only the integer millisecond part of the elapsed time, so a frame
            // shorter than 1 ms moves nothing.
            float moveYDelta = gameTime.ElapsedGameTime.Milliseconds * TextSpeedPerMs;

            // Lowering Y moves the text up the screen.
            mTxtCreditsRoll.Y -= moveYDelta;
            mTxtCreditsRoll.Update(gameTime);

            float deltaNinjaA = gameTime.ElapsedGameTime.Milliseconds * NinjaAMoveRate;
            float deltaNinjaB = gameTime.ElapsedGameTime.Milliseconds * NinjaBMoveRate;
            float deltaCoCo = gameTime.ElapsedGameTime.Milliseconds * CoCoMoveRate;

            UpdateMovement(mNinjaA, deltaNinjaA);
            UpdateMovement(mNinjaB, deltaNinjaB);
            UpdateMovement(mCoCo, deltaCoCo);

            mFadeBlock.Update(gameTime);
            mBackdrop.Update(gameTime);
            mScenery.Update(gameTime);

            if (mMakeCoCoRun)
            {
                // The ramp-up step reuses NinjaBMoveRate (0.1) as a per-frame increment.
                mRunRate += NinjaBMoveRate;
                if (mRunRate > CoCoMaxSpeed)
                {
                    mRunRate = CoCoMaxSpeed;
                }
            }
            else
            {
                mRunRate -= .2f;
                if (mRunRate < 0)
                {
                    mRunRate = 0f;
                }
            }

            // This extra run offset has no bound check of its own; the next UpdateMovement call
            // sees the overshoot and turns mCoCo around.
            if (mRunRate > 0)
            {
                if (mCoCo.Facing == BaseEntity.Direction.Right)
                {
                    mCoCo.X += mRunRate;
                }
                else
                {
                    mCoCo.X -= mRunRate;
                }
            }

            mNinjaA.Update(gameTime);
            mNinjaB.Update(gameTime);
            mCoCo.Update(gameTime);

            mGuard.Update(gameTime);
            mSleepEmote.Update(gameTime);

            // The overlay is skipped once its alpha reaches exactly zero.
            if (mFadeBlock.Sprite.Alpha != 0f)
            {
                ManticoreEngine.Renderer.DisplayList.AddObject(mFadeBlock, Layer.HUD);
            }

            // Layers set draw order: backdrop on BG0, scenery on MainPlus, characters on Main,
            // text on FG0 and the overlay on HUD.
            ManticoreEngine.Renderer.DisplayList.AddObject(mTxtCreditsRoll, Layer.FG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBackdrop, Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mScenery, Layer.MainPlus);

            ManticoreEngine.Renderer.DisplayList.AddObject(mGuard, Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mSleepEmote, Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinjaA, Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinjaB, Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mCoCo, Layer.Main);
        }

        private void HandleInput()
        {
            if (GameSession.Instance().GetPrimarySession().Controller.State.Pressed_B)
            {
                if (!mCanExit)
                {
                    mCanExit = true;
                }
                else
                {
                    // Passes WaitForMenuInput so the title screen opens straight at its menu.
                    Globals.GameModeMgr.ChangeGameMode("TitleScreenMode", new object[] { TitleScreenMode.TitleScreenState.WaitForMenuInput });
                }
            }

            // Uses the current held state of A rather than a new press, so mCoCo keeps
            // accelerating for as long as A is down.
            mMakeCoCoRun = GameSession.Instance().GetPrimarySession().Controller.State.Current.Buttons.A == ButtonState.Pressed;
        }
    }
}
