/*
 * Keeps a single process-wide registry of CancellationTokenSource objects keyed by int ID. Code
 * that starts background work can register its source, fetch it by ID to cancel, and remove it
 * when done. The instance is created on first access of Instance, under a lock with a check before
 * and after taking it. The registry is a ConcurrentDictionary, so the three methods can be called
 * from several threads.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace FenbeRio.EPiServer.Workspace.Helpers
{
    public sealed class ManageTaskSingleton
    {
        #region Singleton
        private static ManageTaskSingleton _instance = null;
        private static readonly object LockObj = new object();
        readonly ConcurrentDictionary<int, CancellationTokenSource> _cancellationTokensList;

        private ManageTaskSingleton()
        {
            _cancellationTokensList = new ConcurrentDictionary<int, CancellationTokenSource>();
        }

        public static ManageTaskSingleton Instance
        {
            get
            {
                // Once the instance exists, reads return without taking the lock.
                if (_instance != null) return _instance;
                lock (LockObj)
                {
                    // Checked again inside the lock, so two threads that both passed the first
                    // check still create only one instance.
                    if (_instance == null)
                    {
                        _instance = new ManageTaskSingleton();
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Adds the request.
        /// </summary>
        /// <param name="id">The unique  identifier.</param>
        /// <param name="token">The token.</param>
        public void AddRequest(int id, CancellationTokenSource token)
        {
            // TryAdd ignores an ID already present: the first source stays registered, and the
            // second is neither stored nor disposed here.
            _cancellationTokensList.TryAdd(id, token);
        }

        /// <summary>
        /// Returns the cancellation token.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns></returns>
        public CancellationTokenSource ReturnToken(int id)
        {
            // Returns null when no source is registered under the ID.
            return !_cancellationTokensList.TryGetValue(id, out var token) ? null : token;
        }

        /// <summary>
        /// Removes the request.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        public void RemoveRequest(int id)
        {
            // Removing an unknown ID does nothing. A removed source is not disposed here, so a
            // reference obtained earlier from ReturnToken can still be cancelled without throwing.
            _cancellationTokensList.TryRemove(id, out _);
        }
    }
}
