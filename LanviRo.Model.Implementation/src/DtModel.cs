using System;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Process-wide model holder. Build it once through Instance; the constructor is private so
    /// nothing else can create a second copy.
    /// </summary>
    public sealed class DtModel : IDisposable
    {
        /// <summary>
        /// Volatile so the unlocked null check in Instance never sees a reference to an object that
        /// is only partly constructed.
        /// </summary>
        private static volatile DtModel instance;
        private static object singletonLock = new object();

        readonly PersistentMediaLibraryModel mediaLibrary;
        readonly IUserPreferencesModel userPreferences;
        readonly IUserModel userModel;
        readonly DeviceModel deviceModel;
        readonly PlayerSettings playerSettings;
        readonly PlayQueue playQueue;
        readonly JobQueue methodInvoker;

        bool disposed = false;

        /// <summary>
        /// Creation order matters: UserPreferencesModel takes the user model, so userModel must be
        /// assigned first.
        /// </summary>
        private DtModel()
        {
            userModel = new UserModel();
            userPreferences = new UserPreferencesModel(userModel);
            mediaLibrary = new PersistentMediaLibraryModel();
            deviceModel = new DeviceModel();
            playerSettings = new PlayerSettings(userPreferences);
            playQueue = new PlayQueue();
            methodInvoker = new JobQueue("DtModel");

            // Runs once per process, because the constructor runs only through the guarded
            // Instance getter.
            IncrementStartupCount();
        }

        void IncrementStartupCount()
        {
            // The count is written to disk at once, so it holds even if the application later
            // exits without saving settings.
            Settings.Default.StartupCount++;
            Settings.Default.Save();            
        }


        /// <summary>
        /// This is the public interface for accessing the model.
        /// You must access every aspect of the model through this property.
        /// </summary>
        public static DtModel Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock after the first
                // call, and the inner check stops two racing threads from each building a model.
                if (instance == null)
                {
                    lock (singletonLock)
                    {
                        if (instance == null)
                        {
                            instance = new DtModel();
                            // The library opens once the model is reachable, since Start reads
                            // the user and preferences through Instance.
                            instance.mediaLibrary.Start();
                        }
                    }
                }
                return instance;
            }
        }

        public IUserModel User
        {
            get { return userModel; }
        }

        public IUserPreferencesModel UserPreferences
        {
            get { return userPreferences; }
        }

        public IPersistentMediaLibraryModel MediaLibrary
        {
            get { return mediaLibrary; }
        }

        public DeviceModel DeviceManager
        {
            get { return deviceModel; }
        }

        public PlayerSettings PlayerSettings
        {
            get { return playerSettings; }
        }

        public PlayQueue PlayQueue
        {
            get { return playQueue; }
        }

        public SyncSourceSet CreateSyncSource(IDevice device)
        {
            return SyncFactory.CreateSyncSource(mediaLibrary, device);
        }

        public Synchronizer CreateSynchronizer(IDevice device, SyncSourceSet syncSource)
        {
            return SyncFactory.CreateSynchronizer(mediaLibrary, device, syncSource);
        }

        /// <summary>
        /// Invokes the method thread safe.
        /// </summary>
        /// <remarks>We use this utility function as all the main workers of the  model, run on a seperate thread (like the Device Manager), and we need to have
        /// mediator behavior setting values in the GUI Controls, without using the regular form of code threading (ie. window.invoke)</remarks>
        /// <param name="method">The method.</param>
        public void BeginInvoke(MethodDelegate method)
        {
            // Jobs run on the JobQueue's own thread, not the caller's, so callers must not expect
            // the method to have run when this returns.
            methodInvoker.PushJob(method);
        }

        /// <summary>
        /// Only the job queue is released; calling Dispose again does nothing. Instance still
        /// returns this object afterwards.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                methodInvoker.Dispose();
                disposed = true;
            }
        }
    }

}
