// Stand-in helper for XNA 4.0's asynchronous Begin/End calls (Guide, StorageDevice): a result
// that is already complete, with a real wait handle.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal class CompletedResult : IAsyncResult
    {
        readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        public CompletedResult(object asyncState, object value)
        {
            AsyncState = asyncState;
            Value = value;
        }

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
