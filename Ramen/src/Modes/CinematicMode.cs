/*
 * Plays a fixed list of cinematic scenes through a Sequencer and then hands control to another
 * game mode. Initialize expects args[0] to be a boxed Cinematic value and args[1] to be the next
 * mode's name. Any further arguments are forwarded to that mode. Execute advances the sequencer
 * every frame while it is running and requests the mode change once it stops.
 */
using Ramen.Objects.System.Cinematic;
using Ramen.Objects.Cinematics;
using System;
namespace Ramen.Modes
{
    /// <summary>
    /// This game mode will play back a cinematic sequence.
    /// </summary>
    public class CinematicMode : GameMode
    {
        public enum Cinematic
        { 
            Prologue,
            Epilogue
        }

        /// <summary>
        /// Created fresh on each Initialize, so a reused mode instance starts with only the scenes
        /// of the requested cinematic.
        /// </summary>
        Sequencer mSequencer;

        string mNextGameModeName;
        object[] mNextArgs;
        
        public CinematicMode() : base("CinematicMode")
        {
        }
        
        /// <summary>
        /// args needs at least two entries. args[1] is read before args[0] is cast, and the cast
        /// throws if args[0] is not a Cinematic.
        /// </summary>
        public override void Initialize(object[] args)
        {
            base.Initialize(args);

            // lets setup our local data members
            mNextGameModeName = args[1].ToString();  
            if(args.Length > 2)
            {
                // Example: five args give mNextArgs holding args[2], args[3] and args[4], three
                // entries.
                mNextArgs = new object[args.Length - 2];
                Array.Copy(args, 2, mNextArgs, 0, args.Length-2);//copy over other arguments
            }
            else
            {
                // With exactly two args the next mode receives null rather than an empty array.
                mNextArgs = null;
            }
            
            mSequencer = new Sequencer();
            Cinematic cinema = (Cinematic)args[0];
            // A Cinematic value matching neither case adds no scenes before playback begins.
            switch (cinema)
            {
                case Cinematic.Prologue:
                    SetupPrologue();
                    break;
                case Cinematic.Epilogue:
                    SetupEpilogue();
                    break;
            }
             
            mSequencer.BeginPlayback();
        }

        public override void Execute(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Execute(gameTime);

            if (mSequencer.IsRunning)
            {
                mSequencer.Update(gameTime);
            }
            else
            {
                // Reached from Execute on the first frame the sequencer reports it is no longer
                // running.
                ChangeToNextMode();
            }
        }
        void ChangeToNextMode()
        {
            Globals.GameModeMgr.ChangeGameMode(mNextGameModeName, mNextArgs);
        }

        /// <summary>
        /// The four prologue scenes are added in this order.
        /// </summary>
        private void SetupPrologue()
        {
            Prologue_0 prologue0 = new Prologue_0();
            Prologue_1 prologue1 = new Prologue_1();
            Prologue_2_1 prologue2prt1 = new Prologue_2_1();
            Prologue_2_2 prologue2prt2 = new Prologue_2_2();
            mSequencer.AddScene(prologue0);
            mSequencer.AddScene(prologue1);
            mSequencer.AddScene(prologue2prt1);
            mSequencer.AddScene(prologue2prt2);
        }

        private void SetupEpilogue()
        {
            Epilogue_0_1 epilogue0_1 = new Epilogue_0_1();
            Epilogue_0_2 epilogue0_2 = new Epilogue_0_2();
            Epilogue_0_3 epilogue0_3 = new Epilogue_0_3();
            Epilogue_0_4 epilogue0_4 = new Epilogue_0_4();
            mSequencer.AddScene(epilogue0_1);
            mSequencer.AddScene(epilogue0_2);
            mSequencer.AddScene(epilogue0_3);
            mSequencer.AddScene(epilogue0_4);
        }
    }
}
