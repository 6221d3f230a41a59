/*
 * Holds the project-wide defaults for loading as a ScriptableObject asset read from Resources.
 * Load returns a copy of that asset, or a fresh instance with built-in defaults when no asset
 * exists. LoadWithLocalSettings then overlays values stored as JSON strings in PlayerPrefs, one
 * key per setting. Each key ends with the OAuth app ID, so each app keeps its own stored defaults.
 * ClearLocalSettings deletes those same five keys.
 */
using System;
using System.Collections.Generic;
using SOLBENIX;
using SOLBENIX.JSON;
using UnityEngine;

namespace SOLBENIX {
    [Serializable]
    public class LoadSettings : ScriptableObject {
        public MaterialType materialType;
        public List<LodSetting> lodSettings;
        public bool loadSolbenixAnimations;
        public bool autoStartBlinks;
        public bool autoStartAttachmentIdles;

        public const string assetFile = "LoadSettings";
        public const string assetPath = "Assets/SytaLix/Resources/LoadSettings.asset";

        /// <summary>
        /// These built-in values are what Load falls back to when no asset is found.
        /// </summary>
        public LoadSettings() {
          this.materialType = MaterialType.Lit;
          // Each entry gives the highest screen coverage percent at which a level is used.
          // LodComponent picks the entry with the smallest limit at or above the current coverage,
          // so 0.5% picks Low, 5% picks Medium and anything above 10% picks Maximum.
          this.lodSettings = new List<LodSetting> {
              new LodSetting(LodLevel.Hidden, 0.01f),
              new LodSetting(LodLevel.Low, 1.0f),
              new LodSetting(LodLevel.Medium, 10.0f),
              new LodSetting(LodLevel.Maximum, 100.0f)
          };
          this.loadSolbenixAnimations = true;
          this.autoStartBlinks = true;
          this.autoStartAttachmentIdles = true;
        }

        /// <summary>
        /// Each key getter reads Settings.oauth.appID on every call, so the keys follow the current
        /// app ID.
        /// </summary>
        public static string lodSettingsKey {
            get
            {
                return "solbenix_default_lod_settings_" + Settings.oauth.appID;
            }
        }

        public static string materialTypeKey {
            get
            {
                return "solbenix_default_material_type_" + Settings.oauth.appID;
            }
        }

        public static string loadSolbenixAnimsTypeKey {
            get
            {
                return "solbenix_default_load_solbenix_animations_" + Settings.oauth.appID;
            }
        }

        public static string startBlinksTypeKey {
            get
            {
                return "solbenix_default_auto_start_blinks_" + Settings.oauth.appID;
            }
        }

        public static string startAttachmentIdlesTypeKey {
            get
            {
                return "solbenix_default_auto_start_attachment_idles_" + Settings.oauth.appID;
            }
        }

        public static LoadSettings Load() {
            // NOTE: We need to clone the asset here because locally set settings write to the
            // current instance of the asset because it's on the GameObject's component. It can be
            // considered a runtime concern for the app.
            LoadSettings asset = Resources.Load<LoadSettings>(assetFile);
            if (asset == null) {
                return ScriptableObject.CreateInstance<LoadSettings>();
            }
            else {
              // MemberwiseClone is shallow. Assigning settings.lodSettings later leaves the asset
              // alone, but the copy shares the asset's list object, so editing that list in place
              // would change the asset too.
              return (LoadSettings)asset.MemberwiseClone();
            }
        }

        public static LoadSettings LoadWithLocalSettings() {
          LoadSettings settings = Load();
          if (settings == null) {
            settings = ScriptableObject.CreateInstance<LoadSettings>();
          }

          // Each stored value is parsed on its own. A value that fails to parse is logged, deleted
          // and saved so it is not tried again, and the field keeps the asset or built-in value.
          if (PlayerPrefs.HasKey(LoadSettings.lodSettingsKey)) {
            ObjectParser.Load<List<LodSetting>>(PlayerPrefs.GetString(lodSettingsKey)).
                Match(delegate (List<LodSetting> lodSettings) {
                  settings.lodSettings = lodSettings;
                }, delegate (Error err) {
                  Debug.LogError("Failed to parse stored default LoD settings: " + err);
                  PlayerPrefs.DeleteKey(lodSettingsKey);
                  PlayerPrefs.Save();
                });
          }

          if (PlayerPrefs.HasKey(materialTypeKey)) {
            ObjectParser.Load<MaterialType>(PlayerPrefs.GetString(materialTypeKey)).
                Match(delegate (MaterialType matType) {
                  settings.materialType = matType;
                }, delegate (Error err) {
                  Debug.LogError("Failed to parse stored default material type: " + err);
                  PlayerPrefs.DeleteKey(materialTypeKey);
                  PlayerPrefs.Save();
                });
          }

          if (PlayerPrefs.HasKey(loadSolbenixAnimsTypeKey)) {
            ObjectParser.Load<bool>(PlayerPrefs.GetString(loadSolbenixAnimsTypeKey)).
                Match(delegate (bool loadFlag) {
                  settings.loadSolbenixAnimations = loadFlag;
                }, delegate (Error err) {
                  Debug.LogError("Failed to parse stored default load SOLBENIX actions flag: " + err);
                  PlayerPrefs.DeleteKey(loadSolbenixAnimsTypeKey);
                  PlayerPrefs.Save();
                });
          }

          if (PlayerPrefs.HasKey(startBlinksTypeKey)) {
            ObjectParser.Load<bool>(PlayerPrefs.GetString(startBlinksTypeKey)).
                Match(delegate (bool loadFlag) {
                  settings.autoStartBlinks = loadFlag;
                }, delegate (Error err) {
                  Debug.LogError("Failed to parse stored default start blinks flag: " + err);
                  PlayerPrefs.DeleteKey(startBlinksTypeKey);
                  PlayerPrefs.Save();
                });
          }

          if (PlayerPrefs.HasKey(startAttachmentIdlesTypeKey)) {
            ObjectParser.Load<bool>(PlayerPrefs.GetString(startAttachmentIdlesTypeKey)).
                Match(delegate (bool loadFlag) {
                  settings.autoStartAttachmentIdles = loadFlag;
                }, delegate (Error err) {
                  Debug.LogError("Failed to parse stored default start attachment idles flag: " + err);
                  PlayerPrefs.DeleteKey(startAttachmentIdlesTypeKey);
                  PlayerPrefs.Save();
                });
          }

          return settings;
        }

    /// <summary>
    /// Removes all five stored overrides for the current app ID, so a later LoadWithLocalSettings
    /// returns asset or built-in values.
    /// </summary>
    public static void ClearLocalSettings() {
      PlayerPrefs.DeleteKey(lodSettingsKey);
      PlayerPrefs.DeleteKey(materialTypeKey);
      PlayerPrefs.DeleteKey(loadSolbenixAnimsTypeKey);
      PlayerPrefs.DeleteKey(startBlinksTypeKey);
      PlayerPrefs.DeleteKey(startAttachmentIdlesTypeKey);
    }
  }
}
