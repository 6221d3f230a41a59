using System;

namespace SOLBENIX {
    /// <summary>
    /// Loads a skeleton document through the shared JsonLoader, so failures carry its JL codes.
    /// </summary>
    class SkeletonLoader {
        public Promise<SkeletonDef> Load(Uri url) {
            return ServiceProvider.Get().jsonLoader.Load<SkeletonDef>(url);
        }
    }
}
