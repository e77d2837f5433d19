using System;
using Microsoft.Xna.Framework;
using Manticore;

namespace Ramen.Objects.System.Level
{
    /// <summary>
    /// Holds either a player's result or a level's par, and turns a result into points against a
    /// par.
    /// </summary>
    public class Score
    {
        #region Constants

        /// <summary>
        /// Most points from alerts and from time; collected noodles add NoodleValue each with no
        /// cap.
        /// </summary>
        private const float PerfectAlertValue   = 30.0f;
        private const float PerfectTimeValue    = 10.0f;
        private const int NoodleValue           = 20;

        #endregion

        #region Members

        private TimeSpan mAmountOfTimeToComplete;
        private int mAlertEvents;
        private int mNoodleCollected;
        private int mMaxScore;

        #endregion

        #region Properties

        public int MaxScore
        {
            get
            {
                return mMaxScore;
            }
            set
            {
                mMaxScore = value;
            }
        }

        public int AlertEvents
        {
            get
            {
                return mAlertEvents;
            }
            set
            {
                mAlertEvents = value;
            }
        }

        public int NoodlesCollected
        {
            get
            {
                return mNoodleCollected;
            }
            set
            {
                mNoodleCollected = value;
            }
        }

        public TimeSpan AmountOfTimeToComplete
        {
            get
            {
                return mAmountOfTimeToComplete;
            }
            set
            {
                mAmountOfTimeToComplete = value;
            }
        }

        #endregion

        #region Methods

        public Score()
        {
            // Defaults act as a loose par: two days for time, one noodle, 60 as max score.
            mAmountOfTimeToComplete = TimeSpan.FromDays(2);
            mAlertEvents = 0;
            mNoodleCollected = 1;
            mMaxScore = 60;
        }

        /// <summary>
        /// Constructs a new score.
        /// </summary>
        public Score(TimeSpan timeToComplete, int alertEvents, int noodlesCollected, int maxScore)
        {
            mAmountOfTimeToComplete = timeToComplete;
            mAlertEvents = alertEvents;
            mNoodleCollected = noodlesCollected;
            mMaxScore = maxScore;
        }

        /// <summary>
        /// Calculates the player's score based on a score, and a par score to compare it to.
        /// </summary>
        internal static int CalculateScoreAgainstPar(Score playerScore, Score parScore)
        {
            // Example: 3 noodles, 60 s against a 120 s par, 1 alert against a par of 2 gives 60 +
            // 7 + 22 = 89.
            int scoreVal = 0;

            // Failure to collect noodles,
            // sets the score to 0, because it's the only thing you need to do.
            if (playerScore.NoodlesCollected == 0)
            {
                scoreVal = 0;
            }
            // We collected noodles,
            // Translate that into a score value, then
            // add the values for your time and alert events.
            else
            {        
                // Noodle points come first so the time and alert steps add onto them.
                scoreVal = playerScore.NoodlesCollected * NoodleValue;

                scoreVal = CalculateTimeScore(playerScore, parScore, scoreVal);
                scoreVal = CalculateAlertScore(playerScore, parScore, scoreVal);
            }
            return scoreVal;
        }

        private static int CalculateTimeScore(Score playerScore, Score parScore, int scoreVal)
        {
            // Points fall linearly to 0 at twice the par time; a 60 s par gives 10 / 120 per
            // second. A zero par time divides by zero and gives no time points.
            float timeDecrement = PerfectTimeValue / ((float)parScore.AmountOfTimeToComplete.TotalSeconds * 2.0f);
            float timeValue = PerfectTimeValue - timeDecrement * (float)playerScore.AmountOfTimeToComplete.TotalSeconds;
            if (timeValue < 0.0f)
            {
                timeValue = 0.0f;
            }
            // The cast truncates, so 7.5 points become 7.
            scoreVal += (int)timeValue;
            return scoreVal;
        }

        /// <summary>
        /// The alert events are also calculate proportionally,
        /// If you get alert events equal to twice the number of alert events of the par score,
        /// You will get 0 points for alert events.
        /// </summary>
        private static int CalculateAlertScore(Score playerScore, Score parScore, int scoreVal)
        {
            // Handle stupid special case.
            if (parScore.mAlertEvents == 0)
            {
                // With a par of zero alerts, any alert loses all of the alert points.
                if (playerScore.mAlertEvents == 0)
                    return (int)PerfectAlertValue + scoreVal;
                return scoreVal;
            }
            else
            {
                // Par 2 gives 7.5 points lost per alert, so 4 or more alerts score 0 here.
                float decrement = PerfectAlertValue / (parScore.AlertEvents * 2.0f);
                float alertValue = PerfectAlertValue - (decrement * playerScore.AlertEvents);
                if (alertValue < 0.0f)
                    alertValue = 0.0f;
                scoreVal += (int)alertValue;
                return scoreVal;
            }
        }

        /// <summary>
        /// Totals up the amount of score the player has received in all ongoing actions.
        /// </summary>
        public static int CalculateTotalScore()
        {
            // Sums every player's results into one score and rates it against the current level
            // par.
            Score s = new Score(TimeSpan.Zero, 0, 0, 0);
            for (int i = 0; i < ManticoreEngine.GOM.Players.Count; i++)
            {
                // Throws if a player is not a PlayerEntity, since the as cast then yields null.
                s.AlertEvents += (ManticoreEngine.GOM.Players[i] as PlayerEntity).PlayerScore.AlertEvents;
                s.AmountOfTimeToComplete += (ManticoreEngine.GOM.Players[i] as PlayerEntity).PlayerScore.AmountOfTimeToComplete;
                s.NoodlesCollected += (ManticoreEngine.GOM.Players[i] as PlayerEntity).PlayerScore.NoodlesCollected;
            }
            return Score.CalculateScoreAgainstPar(s, Globals.CurrentLevelPar);
        }

        #endregion
    }
}
