/*
 * Checks the game's SoundManager through the shared game fixture, whose Get, Do and WaitFor calls
 * run each step on the game's thread. One test covers three behaviours in turn: a PauseFg sound
 * holds a looping foreground sound paused until it ends, a second music fade stops the track still
 * fading in, and a cleared cache still plays a sound.
 */
using Manticore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// The game's SoundManager (ManticoreEngine.Sound), called on the game's thread at the title.
    /// </summary>
    [Collection("Game")]
    public class SoundTests
    {
        private readonly GameFixture mGame;

        public SoundTests(GameFixture game)
        {
            mGame = game;
        }

        private SoundEffectInstance Play(string name, bool loop, SoundManager.PlayType playType)
        {
            return mGame.Get(() =>
            {
                // PlaySound fills this through its ref argument, so the helper returns the
                // instance it created.
                SoundEffectInstance instance = null;
                ManticoreEngine.Sound.PlaySound(name, 0f, loop, ref instance, SoundManager.PlayChannels.Foreground, playType);
                return instance;
            });
        }

        [Fact]
        public void PauseFg_PausesTheOtherSoundsUntilItEnds_AFadeReplacesTheTrackFadingIn_AndAClearedCacheLoadsAgain()
        {
            mGame.ToTitle();

            SoundEffectInstance crawl = Play("CrawlNew", true, SoundManager.PlayType.None);
            Play("Sudden", false, SoundManager.PlayType.PauseFg);
            Assert.Equal(SoundState.Paused, mGame.Get(() => crawl.State));
            // The title does not update the sound manager, so the test does, as a level does each frame.
            Assert.True(mGame.WaitFor(() => { ManticoreEngine.Sound.Update(new GameTime()); return crawl.State == SoundState.Playing; }, 120));
            // Stopped so the looping sound does not carry into the fade and cache steps.
            mGame.Do(() => crawl.Stop());

            SoundEffectInstance fadingIn = mGame.Get(() =>
            {
                ManticoreEngine.Sound.PlayMusicWithFade("GameTheme2", true, 0.001f);
                // Read through the private field, since the instance fading in is not otherwise
                // exposed.
                return GameFixture.Field<SoundManager.ActiveGameSound>(ManticoreEngine.Sound, "mSecondaryBgMusic").Sound;
            });
            mGame.Do(() => ManticoreEngine.Sound.PlayMusicWithFade("AlertGameTheme2", true, 0.001f));
            Assert.Equal(SoundState.Stopped, mGame.Get(() => fadingIn.State));
            // Reset before the cache step so the music does not keep playing.
            mGame.Do(() => ManticoreEngine.Sound.Reset());

            SoundEffectInstance stomp = Play("Stomp1", false, SoundManager.PlayType.None);
            Assert.True(mGame.WaitFor(() => stomp.State == SoundState.Stopped, 120));
            mGame.Do(() => ManticoreEngine.Sound.ClearCache());
            // A Playing state shows the name was loaded again after the cache was cleared.
            Assert.Equal(SoundState.Playing, mGame.Get(() => Play("Stomp1", false, SoundManager.PlayType.None).State));
        }
    }
}
