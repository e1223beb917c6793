// Working replacement for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame does not
// have: the one storage device is this user's data folder, and a container is a folder in it
// (<local application data>/SavedGames/<program name>/<container name>).
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>
        /// Shows no selector: the device is chosen at once, and the callback runs in the game's
        /// next update, as the system dialog's would.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state, new StorageDevice());
            if (callback != null)
                Guide.Post(delegate { callback(result); });
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string title = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", title, displayName);
            Directory.CreateDirectory(path);
            IAsyncResult result = new CompletedResult(state, new StorageContainer(path));
            if (callback != null)
                callback(result);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(path, file), fileMode);
        }

        public void Dispose()
        {
        }
    }
}
