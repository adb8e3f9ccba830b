using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// Keeps one instance of each stationary (isStatic) view model until it is cleared.
    /// </summary>
    public static class StationaryModelManager
    {
        /// <summary>
        /// One lock on this list guards every access. Lookup is by exact runtime type, so a
        /// subclass is kept apart from its base.
        /// </summary>
        private static readonly List<HViewModelBase> Models = new List<HViewModelBase>();

        public static HViewModelBase Get(Type type)
        {
            lock (Models)
            {
                return Models.FirstOrDefault(m => m.GetType() == type);
            }
        }

        public static void Add(HViewModelBase model)
        {
            lock (Models)
            {
                Models.Add(model);
            }
        }

        /// <summary>
        /// Dispose runs outside the lock; DisposeState is set only after Dispose returns.
        /// </summary>
        public static void Clear(HViewModelBase model)
        {
            lock (Models)
            {
                Models.Remove(model);
            }
            model.Dispose();
            model.DisposeState = true;
        }
    }
}
