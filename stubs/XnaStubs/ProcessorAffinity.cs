// STAND-IN for Thread.SetProcessorAffinity, the Xbox 360 framework's pinning of a thread to one of
// its hardware threads. The desktop scheduler places threads itself, so this does nothing.
namespace System.Threading
{
    public static class ProcessorAffinityExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads) { }
    }
}
