using System;
using System.Collections.Generic;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Keeps the long-lived controllers so that they can all be stopped when the program exits.
    /// Controllers are added from the UI thread and from pool threads, so the list is locked.
    /// </summary>
    public class ControllerManager
    {
        private readonly object syncObject = new object();
        private readonly List<IController> controllers = new List<IController>();

        /// <summary>
        /// A controller that is already registered is not added twice, so it is stopped once.
        /// </summary>
        public void Add(IController controller)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");

            lock (syncObject)
            {
                if (!controllers.Contains(controller))
                    controllers.Add(controller);
            }
        }

        public void Remove(IController controller)
        {
            lock (syncObject)
            {
                controllers.Remove(controller);
            }
        }

        /// <summary>
        /// Stops the controllers in the order they were added and forgets them. A controller that
        /// throws is logged and the others are still stopped.
        /// </summary>
        public void StopAll()
        {
            IController[] toStop;
            lock (syncObject)
            {
                toStop = controllers.ToArray();
                controllers.Clear();
            }

            foreach (IController controller in toStop)
            {
                IController current = controller;
                CommonFunctions.Try(() => current.Stop());
            }
        }
    }
}
