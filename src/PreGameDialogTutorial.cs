/*
 * Walks the player through six explanation overlays in a fixed order, one per Step value, once the
 * song-select tutorial is done and this one is not. Starting calls NextStep, which advances step,
 * calls DisableAllColliders and shows that step's overlay. Click hides the current overlay, calls
 * RevertCollidersDisablility and advances again. Reaching Finish calls FinalizeTutorial, whose
 * hook records completion and tries to grant the tutorial's achievement with a localized message.
 */
using UnityEngine;

public class PreGameDialogTutorial : Tutorial {

    public GameObject PreGameDialogExplain;
    public GameObject ItemWindowExplain;
    public GameObject DescriptionWindowExplain;
    public GameObject TrophyWindowExplain;
    public GameObject PrepareStartGameExplain;
    public GameObject ThankYou;

    /// <summary>
    /// NextStep increments step, so the member order is the overlay order; a new step must sit in
    /// sequence and get a case in both switches.
    /// </summary>
    enum Step {
        Idle,
        A_PreGameDialogExplain,
        B_ItemWindowExplain,
        C_DescriptionWindowExplain,
        D_TrophyWindowExplain,
        E_PrepareStartGameExplain,
        F_ThankYou,
        Finish
    }
    private Step step = Step.Idle;

    /// <summary>
    /// Shown only after SongSelect is completed and while PreGameDialog is not, so finishing once
    /// stops it from showing again.
    /// </summary>
    protected override bool IsValidToShow() {
        if (Tutorial.WasTutorialCompleted(TutorialType.PreGameDialog))
            return false;
        return Tutorial.WasTutorialCompleted(TutorialType.SongSelect);
    }

    protected override void OnStartTutorial() {
        NextStep();
    }

    protected override void OnFinalizingTutorial() {
        Tutorial.SaveTutorialComplete(TutorialType.PreGameDialog);

        AchievementCompleteDialog.TryComplete(Tutorial.GetAchievementId(TutorialType.PreGameDialog), null, Locale.Strings.AchievementDialog_tutorialComplete);
    }

    /// <summary>
    /// Hides every overlay at load so that only the one for the current step is ever visible.
    /// </summary>
    private void Awake() {
        PreGameDialogExplain.SetActive(false);
        ItemWindowExplain.SetActive(false);
        DescriptionWindowExplain.SetActive(false);
        TrophyWindowExplain.SetActive(false);
        PrepareStartGameExplain.SetActive(false);
        ThankYou.SetActive(false);
    }

    /// <summary>
    /// From Idle the first call lands on A; calling it from F reaches Finish, which shows nothing
    /// and finalizes.
    /// </summary>
    void NextStep() {
        step++;
        switch ( step ) {
            case Step.A_PreGameDialogExplain:
                DisableAllColliders();
                PreGameDialogExplain.SetActive(true);
                break;

            case Step.B_ItemWindowExplain:
                DisableAllColliders();
                ItemWindowExplain.SetActive(true);
                break;

            case Step.C_DescriptionWindowExplain:
                DisableAllColliders();
                DescriptionWindowExplain.SetActive(true);
                break;

            case Step.D_TrophyWindowExplain:
                DisableAllColliders();
                TrophyWindowExplain.SetActive(true);
                break;

            case Step.E_PrepareStartGameExplain:
                DisableAllColliders();
                PrepareStartGameExplain.SetActive(true);
                break;

            case Step.F_ThankYou:
                DisableAllColliders();
                ThankYou.SetActive(true);
                break;

            case Step.Finish:
                FinalizeTutorial();
                break;
        }
    }

    /// <summary>
    /// Each case restores colliders before NextStep disables them again for the next overlay; in
    /// Idle or Finish no case matches, so clicks do nothing.
    /// </summary>
    void Click() {
        switch ( step ) {
            case Step.A_PreGameDialogExplain:
                RevertCollidersDisablility();
                PreGameDialogExplain.SetActive(false);
                NextStep();
                break;

            case Step.B_ItemWindowExplain:
                RevertCollidersDisablility();
                ItemWindowExplain.SetActive(false);
                NextStep();
                break;

            case Step.C_DescriptionWindowExplain:
                RevertCollidersDisablility();
                DescriptionWindowExplain.SetActive(false);
                NextStep();
                break;

            case Step.D_TrophyWindowExplain:
                RevertCollidersDisablility();
                TrophyWindowExplain.SetActive(false);
                NextStep();
                break;

            case Step.E_PrepareStartGameExplain:
                RevertCollidersDisablility();
                PrepareStartGameExplain.SetActive(false);
                NextStep();
                break;

            case Step.F_ThankYou:
                RevertCollidersDisablility();
                ThankYou.SetActive(false);
                NextStep();
                break;
        }
    }
}
