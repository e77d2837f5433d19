/*
 * Holds a trigger time in milliseconds and the id a Scene hands back to KeyframeTriggered.
 */
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Cinematic
{
	public class KeyframeTrigger
	{
		public int TriggerTime;
		public int TriggerStateId;

		public KeyframeTrigger(int triggerTimeInMs, int triggerStateId)
		{
			TriggerTime = triggerTimeInMs;
			TriggerStateId = triggerStateId;
		}
	}
}
