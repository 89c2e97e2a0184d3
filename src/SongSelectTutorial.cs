/*
 * Runs the song-select tutorial as a chain of explanation overlays, advanced one per Click, with a
 * filter step that places labels beside whichever filter buttons are active. It runs only after
 * the main menu tutorial, and not once SongSelect is done or the PreGameDialog achievement is
 * recorded. NextStep moves the step forward, disables colliders and shows the step's overlay;
 * Click hides it, reverts colliders and calls NextStep. Finish triggers FinalizeTutorial, whose
 * hook saves SongSelect as complete, and OnReceiveMessage returns false for every message.
 */
using UnityEngine;

public class SongSelectTutorial : Tutorial {

    public GameObject SongSelectExplain;
    public GameObject IndividualFilterExplain;
    /// <summary>
    /// Only the _discover and _all labels are shown or moved, by SetIndividualFilterExplain in the
    /// filter step; the other label fields are hidden in Awake.
    /// </summary>
    public GameObject IndividualFilterExplain_all;
    public GameObject IndividualFilterExplain_tm_exclusive;
    public GameObject IndividualFilterExplain_tm_queue;
    public GameObject IndividualFilterExplain_myAlbum;
    public GameObject IndividualFilterExplain_topChart;
    public GameObject IndividualFilterExplain_free;
    public GameObject IndividualFilterExplain_tc;
    public GameObject IndividualFilterExplain_discover;
    public GameObject SelectSongExplain;
    public GameObject SongPageExplain;
    public GameObject SearchSongExplain;
    public GameObject ProfileExplain;
    public GameObject CurrencyExplain;
    public GameObject PreparePickSongExplain;
    public GameObject SelectFreeFilter;
    public GameObject PickASong;

    /// <summary>
    /// Filter buttons used as position references: a label is shown only when its button's
    /// activeSelf is true.
    /// </summary>
    public GameObject filter_discover;
    public GameObject filter_all;
    public GameObject filter_tm_exclusive;
    public GameObject filter_tm_queue;
    public GameObject filter_myAlbum;
    public GameObject filter_topChart;
    public GameObject filter_free;
    public GameObject filter_tc;

    /// <summary>
    /// There is no B member, so the filter step follows A directly; NextStep relies on the members
    /// being consecutive.
    /// </summary>
    enum Step {
        Idle,
        A_SongSelectExplain,
        C_IndividualFilterExplain,
        D_SelectSongExplain,
        E_SongPageExplain,
        F_SearchSongExplain,
        G_ProfileExplain,
        H_CurrencyExplain,
        I_PreparePickSongExplain,
        Finish
    }
    private Step step = Step.Idle;

    /// <summary>
    /// Lets other callers ask for the protected eligibility check.
    /// </summary>
    public bool IsGoingToShow() {
        return IsValidToShow();
    }

    /// <summary>
    /// Completing the later PreGameDialog tutorial's achievement also suppresses this one;
    /// otherwise it needs MainMenu completed and SongSelect not yet completed.
    /// </summary>
    protected override bool IsValidToShow() {
        if (Tutorial.WasTutorialCompleted(TutorialType.SongSelect) || AccountAchievementsTable.Instance.IsCompleted(Tutorial.GetAchievementId(TutorialType.PreGameDialog)))
            return false;
        
        return Tutorial.WasTutorialCompleted(TutorialType.MainMenu);
    }

    protected override void OnStartTutorial() {
        NextStep();
    }

    protected override void OnFinalizingTutorial() {
        Tutorial.SaveTutorialComplete(TutorialType.SongSelect);
    }

    /// <summary>
    /// Hides every overlay and most filter labels at load; _discover and _all are set later by the
    /// filter step.
    /// </summary>
    private void Awake() {
        SongSelectExplain.SetActive(false);
        IndividualFilterExplain.SetActive(false);
        SelectSongExplain.SetActive(false);
        SongPageExplain.SetActive(false);
        SearchSongExplain.SetActive(false);
        ProfileExplain.SetActive(false);
        CurrencyExplain.SetActive(false);
        PreparePickSongExplain.SetActive(false);
        SelectFreeFilter.SetActive(false);
        PickASong.SetActive(false);

        IndividualFilterExplain_tm_exclusive.SetActive(false);
        IndividualFilterExplain_tm_queue.SetActive(false);
        IndividualFilterExplain_myAlbum.SetActive(false);
        IndividualFilterExplain_topChart.SetActive(false);
        IndividualFilterExplain_free.SetActive(false);
        IndividualFilterExplain_tc.SetActive(false);
    }

    /// <summary>
    /// Shows toSet only when reference is itself active, then moves it to 0.13 world units below
    /// the reference's y while keeping its own x and z. Example: a reference at y 1.00 puts the
    /// label at y 0.87. An inactive reference hides the label and leaves its position unchanged.
    /// </summary>
    void SetIndividualFilterExplain(GameObject toSet, GameObject reference) {
        if ( reference.activeSelf ) {
            toSet.SetActive(true);
            toSet.transform.position = new Vector3(
                toSet.transform.position.x,
                reference.transform.position.y - 0.13f,
                toSet.transform.position.z
            );
        } else {
            toSet.SetActive(false);
        }
    }

    void NextStep() {
        step++;

        switch ( step ) {
            case Step.A_SongSelectExplain:
                DisableAllColliders(null);
                SongSelectExplain.SetActive(true);
                break;
            case Step.C_IndividualFilterExplain:
                DisableAllColliders(null);
                IndividualFilterExplain.SetActive(true);
                // The check runs each time this step is reached, so it reflects which filter
                // buttons are active at that moment.
                SetIndividualFilterExplain(IndividualFilterExplain_discover, filter_discover);
                SetIndividualFilterExplain(IndividualFilterExplain_all, filter_all);
                break;
            case Step.D_SelectSongExplain:
                DisableAllColliders(null);
                SelectSongExplain.SetActive(true);
                break;

            case Step.E_SongPageExplain:
                DisableAllColliders(null);
                SongPageExplain.SetActive(true);
                break;

            case Step.F_SearchSongExplain:
                DisableAllColliders(null);
                SearchSongExplain.SetActive(true);
                break;

            case Step.G_ProfileExplain:
                DisableAllColliders(null);
                ProfileExplain.SetActive(true);
                break;

            case Step.H_CurrencyExplain:
                DisableAllColliders(null);
                CurrencyExplain.SetActive(true);
                break;

            case Step.I_PreparePickSongExplain:
                DisableAllColliders(null);
                PreparePickSongExplain.SetActive(true);
                break;

            case Step.Finish:
                FinalizeTutorial();
                break;
        }
    }

    /// <summary>
    /// Idle and Finish fall through with no action. The filter step hides only its container, not
    /// the individual labels.
    /// </summary>
    void Click() {
        switch ( step ) {
            case Step.A_SongSelectExplain:
                RevertCollidersDisablility();
                SongSelectExplain.SetActive(false);
                NextStep();
                break;

            case Step.C_IndividualFilterExplain:
                RevertCollidersDisablility();
                IndividualFilterExplain.SetActive(false);
                NextStep();
                break;

            case Step.D_SelectSongExplain:
                RevertCollidersDisablility();
                SelectSongExplain.SetActive(false);
                NextStep();
                break;

            case Step.E_SongPageExplain:
                RevertCollidersDisablility();
                SongPageExplain.SetActive(false);
                NextStep();
                break;

            case Step.F_SearchSongExplain:
                RevertCollidersDisablility();
                SearchSongExplain.SetActive(false);
                NextStep();
                break;

            case Step.G_ProfileExplain:
                RevertCollidersDisablility();
                ProfileExplain.SetActive(false);
                NextStep();
                break;

            case Step.H_CurrencyExplain:
                RevertCollidersDisablility();
                CurrencyExplain.SetActive(false);
                NextStep();
                break;

            case Step.I_PreparePickSongExplain:
                RevertCollidersDisablility();
                PreparePickSongExplain.SetActive(false);
                NextStep();
                break;
        }
    }

    /// <summary>
    /// Ignores both arguments and reports false.
    /// </summary>
    protected override bool OnReceiveMessage( GameObject sender, string message ) {
        return false;
    }
}
