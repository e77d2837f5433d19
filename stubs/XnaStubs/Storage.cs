// STAND-IN for Microsoft.Xna.Framework.Storage (the Xbox 360 storage-device selector), which
// MonoGame does not have. The one device is a local folder; the selector picks it at once.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        readonly string mFolder;

        StorageDevice(string folder) { mFolder = folder; }

        /// <summary>The local folder is always there.</summary>
        public bool IsConnected { get { return Directory.Exists(mFolder); } }

        /// <summary>Shows no selector: the local device is chosen at once and the callback runs.</summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "RamenStorage");
            Directory.CreateDirectory(folder);
            SelectorResult result = new SelectorResult(new StorageDevice(folder), state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((SelectorResult)result).Device;
        }

        sealed class SelectorResult : IAsyncResult
        {
            public SelectorResult(StorageDevice device, object state) { Device = device; AsyncState = state; }
            public StorageDevice Device { get; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    /// <summary>A container of files in one local folder.</summary>
    public sealed class StorageContainer
    {
        readonly string mFolder;

        public StorageContainer(string folder) { mFolder = folder; Directory.CreateDirectory(folder); }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(mFolder, file), mode);
        }
    }
}
