/*
 * A fill bar that sets either background music or sound-effects volume, chosen by channel at
 * construction; any channel other than Background is treated as sound effects. The fill runs in
 * whole percent: the starting volume is multiplied by 100 and truncated, so 0.756 becomes 75.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Ramen.Objects.System.UI
{
    public class VolumeControl : FillBarControl
    {
        SoundManager.PlayChannels mChannelToControl;

        public VolumeControl(string name, UIControl parent, SoundManager.PlayChannels channel)
            : base(name, parent)
        {
            mChannelToControl = channel;

            if (mChannelToControl == SoundManager.PlayChannels.Background)
            {
                mLabel.Text = "Bg Music";
                mFillAmount = (int)(ManticoreEngine.Sound.BgMusicVolume * 100);
            }
            else
            {
                mLabel.Text = "Sound Effects";
                mFillAmount = (int)(ManticoreEngine.Sound.FgSoundVolume * 100);
            }
        }

        public override void PressedLeft()
        {
            // The base press changes the fill first, and SetVolume then applies the new value.
            base.PressedLeft();
            SetVolume();
        }

        public override void PressedRight()
        {
            base.PressedRight();
            SetVolume();
        }

        private void SetVolume()
        {
            // The same value goes to the live sound engine and to the general save data, so the
            // setting is also stored.
            if (mChannelToControl == SoundManager.PlayChannels.Background)
            {
                ManticoreEngine.Sound.BgMusicVolume = Volume;
                GameSession.Instance().GeneralSaveDataHandler.SaveData.BgMusicVolume = Volume;
            }
            else
            {
                ManticoreEngine.Sound.FgSoundVolume = Volume;
                GameSession.Instance().GeneralSaveDataHandler.SaveData.SoundEffectsVolume = Volume;
            }
        }

        public float Volume
        {
            // Converts the fill back to the 0 to 1 range, e.g. 75 gives 0.75.
            get { return mFillAmount*.01f; }
        }
    }
}
