/*
 * Times a span of code: construction starts profiling and a stopwatch, and Dispose reports the
 * elapsed Stopwatch ticks under the given name, which suits a using block.
 */
using System;
using System.Diagnostics;

namespace CoreData2D
{
	public class StatProfTracker : IDisposable
	{
		private Stopwatch	mStopWatch;
		private string		mFuncName;

		public StatProfTracker( string funcName )
		{
			StatisticalProfiler.StartProfiling();
			mFuncName = funcName;
			mStopWatch = new Stopwatch();
			mStopWatch.Start();
		}

		public void Dispose()
		{
			mStopWatch.Stop();
			StatisticalProfiler.ReportElapsedTime( mFuncName, 
				mStopWatch.ElapsedTicks );
		}	
	}
} // End of CoreData2D namespace
