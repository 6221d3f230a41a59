/*
 * Drives a demo scene. After the inherited loader fetches the connected user's avatar and its
 * attachments, the UI is filled and shown, arrow keys move and turn the avatar, and buttons start,
 * pause or reset idle animations on one chosen attachment or on all of them. Start connects and
 * loads, then calls Setup. Until that finishes, assetInfo stays null and the per-frame code skips
 * its work. Update also recomputes which buttons are usable every frame from each attachment's
 * animator state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX.Demos
{
    [RequireComponent(typeof(Animator))]
    public class ActionController : LocalAssetLoader
    {
        /// <summary>
        /// Setup activates this only after a successful load.
        /// </summary>
        public GameObject ui;

        /// <summary>
        /// Null until the load succeeds; Update, UpdateButtonStates and the dropdown handler test
        /// it before use.
        /// </summary>
        private AssetInfo assetInfo;

        /// <summary>
        /// The attachment picked in the dropdown and its animator; both stay null until a choice is
        /// made, and until then the single-attachment buttons do nothing.
        /// </summary>
        private GameObject selectedGameObject;
        private SolbenixAnimator selectedAnimator;

        private Dropdown attachmentSelectDropdown;
        private Button idleButton;
        private Button pauseButton;
        private Button resetButton;
        private Button idleAllButton;
        private Button pauseAllButton;
        private Button resetAllButton;
        private Toggle blinkToggle;
        private GameObject instructionsPanel;

        // Use this for initialization
        void Start()
        {
            // GameObject.Find only returns active objects, so these lookups must run while the
            // controls are active; the instructions panel is found first and hidden only
            // afterwards.
            attachmentSelectDropdown = GameObject.Find("AttachmentSelect").GetComponent<Dropdown>();
            idleButton = GameObject.Find("StartIdle").GetComponent<Button>();
            pauseButton = GameObject.Find("PauseIdle").GetComponent<Button>();
            resetButton = GameObject.Find("ResetIdle").GetComponent<Button>();
            idleAllButton = GameObject.Find("StartAllIdles").GetComponent<Button>();
            pauseAllButton = GameObject.Find("PauseAllIdles").GetComponent<Button>();
            resetAllButton = GameObject.Find("ResetAllIdles").GetComponent<Button>();
            blinkToggle = GameObject.Find("Blink").GetComponent<Toggle>();
            instructionsPanel = GameObject.Find("Instruction Panel");

            instructionsPanel.SetActive(false);
            attachmentSelectDropdown.captionText.text = "No attachments loaded";

            // Connect, then load the user's avatar and attachments through the inherited Load; on
            // failure the error is logged and Setup never runs, so assetInfo stays null.
            Solbenix
                .Connect(true)
                .Then(userModel => Load(userModel, null))
                .Match(
                    info =>
                    {
                        this.assetInfo = info;
                        Setup();
                    },
                    err =>
                    {
                        Debug.LogError(err);
                    });
        }

        // Update is called once per frame
        void Update()
        {
            // Update avatar if loaded
            if (null != assetInfo && assetInfo.avatarObject) {
                // Step sizes are per frame (0.025 units of movement and 2 degrees of turn), so
                // speed follows the frame rate.
                float avatarRotateAmount = 0f;
                Vector3 avatarMoveAmount = new Vector3(0, 0, 0);
                float move = 0.025f;

                // With Control held, Up/Down move along y and Left/Right along x (Right is
                // negative x); without it, Up/Down move along z (Up is negative z) and Left/Right
                // turn about y. Up wins over Down and Right over Left when both are held.
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
                    if (Input.GetKey(KeyCode.UpArrow)) {
                        avatarMoveAmount.y = move;
                    } else if (Input.GetKey(KeyCode.DownArrow)) {
                        avatarMoveAmount.y = -move;
                    }

                    if (Input.GetKey(KeyCode.RightArrow)) {
                        avatarMoveAmount.x = -move;
                    } else if (Input.GetKey(KeyCode.LeftArrow)) {
                        avatarMoveAmount.x = move;
                    }
                } else {
                    if (Input.GetKey(KeyCode.UpArrow)) {
                        avatarMoveAmount.z = -move;
                    } else if (Input.GetKey(KeyCode.DownArrow)) {
                        avatarMoveAmount.z = move;
                    }

                    if (Input.GetKey(KeyCode.RightArrow)) {
                        avatarRotateAmount = -2f;
                    } else if (Input.GetKey(KeyCode.LeftArrow)) {
                        avatarRotateAmount = 2f;
                    }
                }

                assetInfo.avatarObject.transform.Rotate(new Vector3(0f, avatarRotateAmount, 0f));
                assetInfo.avatarObject.transform.position += avatarMoveAmount;
            }

            // Runs every frame, loaded or not; it returns early by itself while assetInfo is null.
            UpdateButtonStates();
        }


        public void AttachmentSelectDropdownChange()
        {
            if (!attachmentSelectDropdown || assetInfo == null) {
                return;
            }

            // Setup builds the options from attachmentObjects in the same order, so the dropdown
            // index maps straight to the list.
            int val = attachmentSelectDropdown.value;
            selectedGameObject = assetInfo.attachmentObjects[val];
            selectedAnimator = selectedGameObject.GetComponent<SolbenixAnimator>();
        }

        public void ShowControls()
        {
            // Flips the panel, then relabels the ShowControls button to match the new state.
            instructionsPanel.SetActive(!instructionsPanel.activeSelf);
            string text = instructionsPanel.activeSelf ? "Hide Controls" : "Show Controls";
            Button button = GameObject.Find("ShowControls").GetComponent<Button>();
            button.GetComponentInChildren<Text>().text = text;
        }

        public void StartIdle()
        {
            if (null != selectedAnimator) {
                selectedAnimator.SetDefaultIdleActions(true);
            }
        }

        public void PauseIdle()
        {
            if (null != selectedAnimator) {
                // Toggles the selected attachment between paused and running.
                selectedAnimator.SetPaused(!selectedAnimator.IsPaused());
            }
        }

        public void ResetIdle()
        {
            if (null != selectedAnimator) {
                selectedAnimator.Reset();
            }
        }

        public void StartAllIdles()
        {
            // These three act on every attachment through assetInfo, not on the selection.
            assetInfo.PlayAttachmentIdleActions();
        }

        public void PauseAllIdles()
        {
            assetInfo.PauseAttachmentIdleActions();
        }

        public void ResetAllIdles()
        {
            assetInfo.ResetAttachmentIdleActions();
        }

        public void ToggleBlinks()
        {
            // Applies the toggle's current state to the avatar's own animator.
            assetInfo.avatarObject.GetComponent<SolbenixAnimator>().SetBlinksActive(blinkToggle.isOn);
        }

        private void Setup()
        {
            // With no attachments the dropdown keeps its "No attachments loaded" caption and is
            // disabled.
            if (assetInfo.attachmentObjects.Count == 0) {
                attachmentSelectDropdown.interactable = false;
            }
            else {
                attachmentSelectDropdown.captionText.text = "Select an attachment";
                attachmentSelectDropdown.options.Clear();
                foreach (GameObject item in assetInfo.attachmentObjects) {
                    attachmentSelectDropdown.options.Add(new Dropdown.OptionData() { text = item.name });
                }

                // Dropdown ignores being assigned the value it already holds, so stepping to 1 and
                // back to 0 forces a change to the first option, refreshing the caption and any
                // change listeners.
                attachmentSelectDropdown.value = 1;
                attachmentSelectDropdown.value = 0;
            }

            // Sync the toggle with the avatar's current blink state before the UI is shown.
            blinkToggle.isOn = assetInfo.avatarObject.GetComponent<SolbenixAnimator>().GetBlinksActive();

            UpdateButtonStates();
            ui.SetActive(true);
        }

        private void UpdateButtonStates()
        {
            // Guards against being called each frame before the load has finished.
            if (null == assetInfo || null == assetInfo.attachmentObjects) {
                return;
            }

            // Tallies over all attachments of animators that report active, paused, and having
            // idle actions; the three counts are independent, so one animator can add to several.
            int numRunning = 0;
            int numPaused = 0;
            int numIdleActions = 0;

            foreach (GameObject obj in assetInfo.attachmentObjects) {
                SolbenixAnimator anim = obj.GetComponent<SolbenixAnimator>();

                if (anim.IsActive()) {
                    numRunning++;
                }

                if (anim.IsPaused()) {
                    numPaused++;
                }

                if (anim.HasIdleActions()) {
                    numIdleActions++;
                }

                // The single-attachment buttons follow only the selected attachment: active and
                // unpaused allows pause and reset; otherwise, having idle actions allows start and
                // reset; otherwise all three are off.
                if (obj == selectedGameObject) {
                    if (anim.IsActive() && !anim.IsPaused()) {
                        idleButton.interactable = false;
                        pauseButton.interactable = true;
                        resetButton.interactable = true;
                    }
                    else if (anim.HasIdleActions()) {
                        idleButton.interactable = true;
                        pauseButton.interactable = false;
                        resetButton.interactable = true;
                    }
                    else {
                        idleButton.interactable = false;
                        pauseButton.interactable = false;
                        resetButton.interactable = false;
                    }
                }
            }

            bool idleAllEnabled = idleAllButton.interactable;
            bool pauseAllEnabled = pauseAllButton.interactable;
            bool resetAllEnabled = resetAllButton.interactable;

            // Example: three attachments, all with idle actions, one active and unpaused, none
            // paused. Idle-all is false (no pauses, one running), pause-all is true (1 > 0 and 0 <
            // 3) and reset-all is true (one running).
            bool nextIdleAllEnabled = (
                (numPaused > 0) ||
                ((numRunning == 0) && (numIdleActions > 0))
            );
            bool nextPauseAllEnabled = (
                (numRunning > 0) &&
                (numPaused < numIdleActions)
            );
            bool nextResetAllEnabled = (
                ((numIdleActions > 0) && (numPaused > 0)) ||
                (numRunning > 0)
            );

            // Assign only when some value differs, so the three buttons are not rewritten every
            // frame.
            if (
                idleAllEnabled != nextIdleAllEnabled ||
                pauseAllEnabled != nextPauseAllEnabled ||
                resetAllEnabled != nextResetAllEnabled
            ) {
                idleAllButton.interactable = nextIdleAllEnabled;
                pauseAllButton.interactable = nextPauseAllEnabled;
                resetAllButton.interactable = nextResetAllEnabled;
            }
        }
    }
}
