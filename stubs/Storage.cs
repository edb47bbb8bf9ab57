// Stand-in for Microsoft.Xna.Framework.Storage (XNA 4), which MonoGame lacks.
// A small working replacement: each StorageContainer is a real folder on disk under the
// storage root, which is ELFSQUAD7_STORAGE when that environment variable is set, else
// the user's local application data folder. Only the members the game calls.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ELFSQUAD7_STORAGE");
                return String.IsNullOrEmpty(root)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Elfsquad7")
                    : root;
            }
        }

        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Done(new StorageDevice(), callback);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)result.AsyncState;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Done(new StorageContainer(Path.Combine(Root, displayName)), callback);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)result.AsyncState;
        }

        static IAsyncResult Done(object value, AsyncCallback callback)
        {
            CompletedResult result = new CompletedResult(value);
            if (callback != null)
                callback(result);
            return result;
        }

        // The selector and the container open at once, so the result is complete when it is handed back
        sealed class CompletedResult : IAsyncResult
        {
            public CompletedResult(object value) { AsyncState = value; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string m_strFolder;

        internal StorageContainer(string strFolder)
        {
            m_strFolder = strFolder;
            Directory.CreateDirectory(strFolder);
        }

        public bool FileExists(string file) { return File.Exists(Path.Combine(m_strFolder, file)); }
        public void DeleteFile(string file) { File.Delete(Path.Combine(m_strFolder, file)); }
        public Stream CreateFile(string file) { return File.Create(Path.Combine(m_strFolder, file)); }
        public Stream OpenFile(string file, FileMode mode) { return File.Open(Path.Combine(m_strFolder, file), mode); }
        public void Dispose() { }
    }
}
