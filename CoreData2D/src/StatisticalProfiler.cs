/*
 * Gathers per-function hit counts and accumulated elapsed ticks in static dictionaries, with a
 * thread-pool loop that runs while profiling is switched on. The static constructor queues that
 * loop once and selects time mode; StartProfiling and StopProfiling only flip the flag the loop
 * polls. In time mode ReportElapsedTime adds ticks and hits under mSyncObj. In sampling mode the
 * loop instead counts, every 10 ms, the function on top of the name stack that CurrentFunction
 * maintains.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

namespace CoreData2D {

    public static class StatisticalProfiler
    {
	    
	    private static Dictionary<string, int> mFuncHits;
	    private static Dictionary<string, long> mFuncTimes;
        private static bool mProfilerWorking;

        private const int UpdateStatusEvery = 15;

        public static void StartProfiling()
        {
          StatisticalProfiler.ProfilerWorking = true;
        }

        public static void StopProfiling()
        {
          StatisticalProfiler.ProfilerWorking = false;
        }

          private static bool mTimeProfilingMode;
          private static Stack<string> mFunctionNameStack;
          private static List<string> mFuncsIncorrectlyCounter;

          private static bool ProfilerWorking
        {
          get
          {
            return StatisticalProfiler.mProfilerWorking;
          }
          set
          {
            StatisticalProfiler.mProfilerWorking = value;
          }
        }

		
		/// <summary>
		/// This runs once, before the class is first used. The loop it queues never clears bRun, so
		/// it keeps its pool thread for the life of the process.
		/// </summary>
		static StatisticalProfiler()
		{
          StatisticalProfiler.mProfilerWorking = false;
          StatisticalProfiler.mTimeProfilingMode = true;
          StatisticalProfiler.mFunctionNameStack = new Stack<string>(100);
          StatisticalProfiler.mFuncsIncorrectlyCounter = new List<string>(100);
          StatisticalProfiler.mTotalFrames = 0;

			StatisticalProfiler.mSyncObj = new Object();
						
			mFuncHits = new Dictionary<string, int>(300);
						
			ThreadPool.QueueUserWorkItem(ProfileFunc);
		}
		
		public static void ProfileFunc(Object state)
		{
			Thread.CurrentThread.SetProcessorAffinity(new[] {4});
			bool bRun = true;
			while(bRun)
			{
								
				// Each outer pass sleeps 2 s before checking the flag, so profiling begins up to 2
				// s after StartProfiling, and startTime restarts each time the inner loop is
				// re-entered.
				Thread.Sleep(2 * 1000);
				DateTime startTime = DateTime.Now;
                double updateStatusTime = 0;

				while (StatisticalProfiler.ProfilerWorking)
				{
                    if (!StatisticalProfiler.mTimeProfilingMode)
					{
                      Thread.Sleep(10);
						
                      // Each sample gives one hit to the name on top of the stack, so a name's
                      // hits count the samples in which it was innermost.
                      string funcName = StatisticalProfiler.mFunctionNameStack.Count > 0 ? StatisticalProfiler.mFunctionNameStack.Peek() : null;
						if (funcName != null)
						{
							if (mFuncHits.ContainsKey(funcName))
                                mFuncHits[funcName]++;
							else
								mFuncHits.Add(funcName, 1);
						}

						TimeSpan elapsed = DateTime.Now - startTime;

                        // Integer seconds divided by 15 are compared against the last stored
                        // quotient. A first check at 17 s gives 1 > 0 and stores 1.13, so the next
                        // pass waits for 30 s, when the quotient reaches 2.
                        if ((int)elapsed.TotalSeconds / UpdateStatusEvery > updateStatusTime)
						{
                            updateStatusTime = (int)elapsed.TotalSeconds / (double)UpdateStatusEvery;
							
							foreach(String func in mFuncHits.Keys)
							{
							}
						}
					}
					else	// Time Profiling Mode
					{
						TimeSpan elapsed = DateTime.Now - startTime;

						if ((int)elapsed.TotalSeconds / UpdateStatusEvery > updateStatusTime)
						{
                            updateStatusTime = (int)elapsed.TotalSeconds / (double)UpdateStatusEvery;
															
							if (Monitor.TryEnter(mSyncObj))
							{
								try
								{ 
									if(mFuncTimes != null && mFuncTimes.Count > 0)
									{
										foreach(string func in mFuncTimes.Keys)
										{
										}
									}
								}
								finally
								{
									Monitor.Exit(mSyncObj);
								}
								
							}

							
						}
						
					}
				}
			}
		}

        

        private static Object mSyncObj;
        public static long mTotalFrames;
        
		
		/// <summary>
		/// This setter works as a toggle: a name equal to the stack top pops it, and any other name
		/// is pushed, so a function sets its name on entry and again on exit. Setting A, B, B, A
		/// leaves the stack empty, while a direct recursive call to A pops instead of pushing.
		/// </summary>
		public static string CurrentFunction
		{
            set
            {
              if (value == null)
                return;
              if (StatisticalProfiler.mFunctionNameStack.Count > 0 && StatisticalProfiler.mFunctionNameStack.Peek() == value)
                StatisticalProfiler.mFunctionNameStack.Pop();
              else
                StatisticalProfiler.mFunctionNameStack.Push(value);
            }
        }

        /// <summary>
        /// A report that arrives while the lock is held is dropped rather than waited on, so totals
        /// can undercount. The times dictionary is created by the first report that gets the lock.
        /// </summary>
        internal static void ReportElapsedTime(string funcName, long elapsedTicks)
        {
          if (!Monitor.TryEnter(StatisticalProfiler.mSyncObj))
            return;
          try
          {
            if (mFuncTimes == null)
              mFuncTimes = new Dictionary<string, long>(3000);
            if (!mFuncTimes.ContainsKey(funcName) && !StatisticalProfiler.mFuncHits.ContainsKey(funcName))
            {
              mFuncTimes.Add(funcName, elapsedTicks);
              StatisticalProfiler.mFuncHits.Add(funcName, 1);
            }
            else
            {
              // Ticks and hits accumulate together, so total ticks divided by hits gives the
              // average per call.
              mFuncTimes[funcName] = mFuncTimes[funcName] + elapsedTicks;
              StatisticalProfiler.mFuncHits[funcName] = StatisticalProfiler.mFuncHits[funcName] + 1;
            }
          }
          finally
          {
            Monitor.Exit(StatisticalProfiler.mSyncObj);
          }
        }
    }
}
