using System.Diagnostics;
using System.Threading;

internal static class ThreadHelpers
{
    /// <summary>
    /// Holds a value together with the managed id of the thread that created it.
    /// </summary>
    internal sealed class ThreadAffineSlot : ValueHolder<int>, IStateTracker, ITrackedValue<int>, IIdentifiable, IResettable
    {
        private int state;
        private int current;
        private int initialThreadId;
        private int position;
        public int Tag;

        [DebuggerHidden]
        public ThreadAffineSlot(int state)
        {
            this.state = state;
            // Captures the constructing thread's id; the state argument is stored as passed,
            // without checks.
            this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
