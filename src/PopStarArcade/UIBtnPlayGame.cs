/*
 * Runs the start-game button: a click may first confirm overwriting the current play data with the
 * saved game, then checks for a heart and offers one through a dialog. It then takes a heart,
 * plays an animation and navigates forward. Start chooses the label key and enables the button by
 * which saved data exists, turning resumeGame off when autoResume is on and nothing is saved.
 * Dialog callbacks set mConfirmOverwrite or mNoHeart, which ProcessClick reads after the top
 * dialog closes, and mIsPlaying blocks clicks while the play sequence runs.
 */
using UnityEngine;
using System.Collections;

using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
    public class UIBtnPlayGame : MonoBehaviour
    {
        /// <summary>
        /// resumeGame works with playData and loadGame with saveData; these three flags are copied
        /// to the game manager when play begins.
        /// </summary>
        public bool autoResume = true;
        public bool resumeGame = false;
        public bool loadGame = false;
        public bool chooseGame = false;

        public float delayPlay = 0.5f;
        public UIFlyTo flyTo;

        public float delayFX = 1;
        public ParticleSystem playFX;

        public float delayHeart = 0f;

        public UILocalizedLabel labelText;

        private UIButton mButton;
        private bool mIsPlaying = false;
        private bool mConfirmOverwrite = false;
        /// <summary>
        /// True once the use-item dialog was accepted; it lets play start with no hearts and makes
        /// PlayGame skip the heart deduction.
        /// </summary>
        private bool mNoHeart = false;

        private void Awake()
        {
            ManagerLauncher.CheckLoaded();
            mButton = GetComponent<UIButton>();
        }

        private void Start()
        {
            // Without a UIButton on this object, neither the label nor the enabled state is set.
            if (!mButton) return;

            if (resumeGame && autoResume)
            {
                // With autoResume on and no play data saved, the button falls back to a normal
                // start labelled "Play" or "Load".
                if (!ManagerBase<PSADataManager>.instance.playData.HasSavedData())
                {
                    resumeGame = false;
                }
            }

            if (labelText)
            {
                if (resumeGame)
                {
                    labelText.key = "Resume";
                }
                else
                {
                    if (loadGame)
                    {
                        labelText.key = "Load";
                    }
                    else
                    {
                        labelText.key = "Play";
                    }
                }
            }

            if (resumeGame)
            {
                NorneFen.Util.Generic.EnableButton(mButton.gameObject, ManagerBase<PSADataManager>.instance.playData.HasSavedData());
            }
            else
            {
                if (loadGame)
                {
                    NorneFen.Util.Generic.EnableButton(mButton.gameObject, ManagerBase<PSADataManager>.instance.saveData.HasSavedData());
                }
            }
        }

        private void OnClick()
        {
            // Clicks are ignored while play is starting, and a load click does nothing when there
            // is no save data.
            if (mIsPlaying) return;
            if (loadGame)
            {
                if (!ManagerBase<PSADataManager>.instance.saveData.HasSavedData()) return;
            }

            StartCoroutine(ProcessClick());
        }

        private IEnumerator ProcessClick()
        {
            mNoHeart = false;
            mConfirmOverwrite = false;

            // Loading over existing play data asks first; the coroutine polls each frame until no
            // dialog is on top, then stops unless OK was chosen.
            if (loadGame && ManagerBase<PSADataManager>.instance.playData.HasSavedData())
            {
                OpenOverwriteDialog();
                while (NorneFen.Util.Generic.topDialog != null)
                {
                    yield return null;
                }

                if (!mConfirmOverwrite)
                {
                    mIsPlaying = false;
                    yield break;
                }
            }

            // New and loaded games need a heart, resumed ones do not; with none left the use-item
            // dialog opens and play continues only if OnUseItem ran.
            if (!resumeGame && ItemManager.instance.heartItem.itemCount <= 0)
            {
                OpenMakeHeartDialog();
                while (NorneFen.Util.Generic.topDialog != null)
                {
                    yield return null;
                }

                if (!mNoHeart)
                {
                    mIsPlaying = false;
                    yield break;
                }
            }

            StartCoroutine(PlayGame());
            yield break;
        }

        private IEnumerator PlayGame()
        {
            // Set only here, so further clicks are ignored until navigation has happened.
            mIsPlaying = true;

            ManagerBase<GameManager>.instance.resumeGame = resumeGame;
            ManagerBase<GameManager>.instance.loadGame = loadGame;
            ManagerBase<GameManager>.instance.chooseGame = chooseGame;

            // Resuming plays the effect and waits delayFX; otherwise a heart is taken after
            // delayHeart, the fly-to animation runs if set, and delayPlay elapses before
            // navigating.
            if (resumeGame)
            {
                if (playFX)
                {
                    playFX.Play(true);
                }
                yield return new WaitForSeconds(delayFX);
            }
            else
            {
                if (flyTo)
                {
                    yield return new WaitForSeconds(delayHeart);
                    if (!mNoHeart)
                    {
                        // Skipped when the use-item dialog was accepted, so the count is not
                        // lowered below what the player had.
                        ItemManager.instance.heartItem.itemCount--;
                    }
                    // The animation's enumerator is stepped by hand, so this coroutine passes on
                    // and waits for each instruction it yields.
                    var ie = UIFlyTo.ProcessPlay(flyTo, null);
                    while (ie.MoveNext())
                    {
                        yield return ie.Current;
                    }

                }
                else
                {
                    yield return new WaitForSeconds(delayHeart);
                    if (!mNoHeart)
                    {
                        ItemManager.instance.heartItem.itemCount--;
                    }
                }
                yield return new WaitForSeconds(delayPlay);
            }
            ManagerBase<Navigation>.instance.GoForward();
            mIsPlaying = false;
        }

        private void OpenMakeHeartDialog()
        {
            var dlg = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
            dlg.itemInstance2 = ItemManager.instance.heartItem.itemInstance;
            dlg.text = "HeartDialog_Content";
            dlg.onCancelItem.Add(OnCancelUseItem);
            dlg.onUseItem = OnUseItem;
        }

        private void OnMakeHeartWithCoin(UIDialogBase dlg, object arg)
        {
            dlg.CloseDialog();
            var dialog = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
            dialog.itemInstance2 = ItemManager.instance.heartItem.itemInstance;
            dialog.text = "HeartDialog_Content";
            dialog.onCancelItem.Add(OnCancelUseItem);
            dialog.onUseItem = OnUseItem;
        }

        /// <summary>
        /// Closes the given dialog and opens the ranking dialog in invitation mode, listing only
        /// friends who do not use the app and leaving out the player.
        /// </summary>
        private void OnMakeHeartWithInvite(UIDialogBase dlg, object arg)
        {
            dlg.CloseDialog();
            var dialog = UIManager.instance.OpenDialog<UIDlgRanking>(DialogType.Ranking);
            dialog.invitation = true;
            dialog.rank.appFriend = false;
            dialog.rank.noAppFriend = true;
            dialog.rank.includeSelfUser = false;

        }

        private void OnCancelUseItem(UIDlgUseItem dialog)
        {
            AlvaraHelper.TD_Event("使用物品", "购买爱心", false);
            dialog.CloseDialog();
        }

        /// <summary>
        /// Returning true with mNoHeart set lets ProcessClick go on to PlayGame once the dialog has
        /// closed.
        /// </summary>
        private bool OnUseItem(UIDlgUseItem dialog)
        {
            AlvaraHelper.TD_Event("使用物品", "购买爱心", true);
            AlvaraHelper.TD_OnUse("购买爱心", 5);
            dialog.CloseDialog();
            mNoHeart = true;
            return true;
        }

        private UIDlgCommon OpenOverwriteDialog()
        {
            UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
            dlg.title = "Dialog_Overwrite_Title";
            dlg.text = "Dialog_Overwrite_Content";
            // Cancel has no callback, so mConfirmOverwrite stays false; only OK sets it.
            dlg.AddLabelButton("Cancel", "Blue", true, null);
            dlg.AddLabelButton("OK", "Yellow", true, OnOverwriteItem);

            return dlg;
        }

        private void OnOverwriteItem(UIDialogBase dlg, object arg)
        {
            mConfirmOverwrite = true;
        }
    }
}
