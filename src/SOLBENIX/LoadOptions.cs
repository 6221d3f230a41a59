/*
 * Carries per-load overrides for loader behavior. Each field is nullable, and null means falling
 * back to the matching value in Settings.load.
 */
using System.Collections.Generic;

namespace SOLBENIX {
    public class LoadOptions {
        internal MaterialType? materialType;
        internal List<LodSetting> lodSettings;
        internal bool? loadSolbenixAnimations;
        internal bool? autoStartBlinks;
        internal bool? autoStartAttachmentIdles;

        /// <summary>
        /// For ObjectParser, which loads the options UNetAssetLoader sends to the other copies.
        /// </summary>
        public LoadOptions() {
        }

        /// <summary>
        /// Every parameter defaults to null, so a caller sets only the options it wants to
        /// override.
        /// </summary>
        public LoadOptions(MaterialType? materialType = null, List<LodSetting> lodSettings = null,
                               bool? loadSolbenixAnimations = null, bool? autoStartBlinks = null,
                               bool? autoStartAttachmentIdles = null) {
            this.materialType = materialType;
            this.lodSettings = lodSettings;
            this.loadSolbenixAnimations = loadSolbenixAnimations;
            this.autoStartBlinks = autoStartBlinks;
            this.autoStartAttachmentIdles = autoStartAttachmentIdles;
        }

        /// <summary>
        /// Each getter resolves its override against the global load settings when it is called,
        /// not when the options are built.
        /// </summary>
        public bool GetLoadSolbenixAnimations() {
            return loadSolbenixAnimations ?? Settings.load.loadSolbenixAnimations;
        }

        public bool GetAutoStartBlinks() {
            return autoStartBlinks ?? Settings.load.autoStartBlinks;
        }

        public bool GetAutoStartAttachmentIdles() {
            return autoStartAttachmentIdles ?? Settings.load.autoStartAttachmentIdles;
        }

        /// <summary>
        /// Builds a filter string from the effective animation flag: trigger and stance actions
        /// when SOLBENIX animations load, none otherwise.
        /// </summary>
        public string getActionFilter() {
            if (GetLoadSolbenixAnimations())
                return "actions=trigger|stance";

            return "actions=none";
        }
    }
}
