/*
 * Fills the trophy window from the mode, product, lane and difficulty given to Set: three trophy
 * widgets, their earned counts, and the reward list for the all-trophies achievement. Set must run
 * first, because UpdateRewardUI and GetRewardsCallback rebuild achievement ids from the fields it
 * stores. UpdateRewardUI chooses which of the completed, claim and reward panels are shown.
 * GetRewardsCallback claims through AchievementCompleteDialog, then restarts the pre-game dialog
 * or refreshes the panels.
 */
using UnityEngine;

/// <summary>
/// Shows clear, all-combo and all-perfect-or-Brivotra trophies for one product, lane and
/// difficulty, plus the reward for getting all three.
/// </summary>
public class TrophyWindow : MonoBehaviour {
    /// <summary>
    /// When this is null, a successful claim only refreshes the reward panels and does not restart
    /// a pre-game dialog.
    /// </summary>
    internal PreGameDialog pregameDialogToRestart = null;

    public TrophyWidget clearWidget;
    public TrophyWidget allComboWidget;
    public TrophyWidget allPerfectOrBrivotraWidget;

    public UILabel clearCount;
    public UILabel allComboCount;
    public UILabel allPerfectOrBrivotraCount;
    public UILabel getRewardLabel;
    public UILabel completedLabel;
    public UILabel rewardLabel;

    public ModeLabel modeLabel;
    public ModeIcon modeIcon;

    public GameObject result_completed;
    public GameObject result_getRewards;
    public GameObject result_rewards;

    bool isBrivotraMode;
    string productId;
    Lane lane;
    Difficulty difficulty;

    public PriceWidgetTable priceWidgetTable;

    void Start() {
        getRewardLabel.text = Locale.Strings.TrophyWindow_getRewardLabel;
        completedLabel.text = Locale.Strings.TrophyWindow_completedLabel;
        rewardLabel.text = Locale.Strings.TrophyWindow_rewardLabel;

        // The mode label and icon start hidden, and nothing in this class shows them again.
        modeLabel.gameObject.SetActive(false);
        modeIcon.gameObject.SetActive(false);
    }

    public void Set(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty) {
        this.isBrivotraMode = isBrivotraMode;
        this.productId = productId;
        this.lane = lane;
        this.difficulty = difficulty;

        clearWidget.Set(TrophyType.Clear, isBrivotraMode, productId, lane, difficulty);
        allComboWidget.Set(TrophyType.AllCombo, isBrivotraMode, productId, lane, difficulty);
        allPerfectOrBrivotraWidget.Set(TrophyType.AllPerfectOrBrivotra, isBrivotraMode, productId, lane, difficulty);

        int clearC = AccountScoresTable.Instance.GetClearCount(isBrivotraMode, productId, lane, difficulty);
        int comboC = AccountScoresTable.Instance.GetAllComboCount(isBrivotraMode, productId, lane, difficulty);
        int perfectC = AccountScoresTable.Instance.GetAllPerfectOrBrivotraCount(isBrivotraMode, productId, lane, difficulty);

        // A count of 3 shows "x3", while 0 leaves the label empty.
        clearCount.text = (clearC > 0) ? "x" + clearC : string.Empty;
        allComboCount.text = (comboC > 0) ? "x" + comboC : string.Empty;
        allPerfectOrBrivotraCount.text = (perfectC > 0) ? "x" + perfectC : string.Empty;

        // Cleared first so that calling Set again shows only this selection's rewards instead of
        // adding to the previous list.
        priceWidgetTable.Clear();

        // Rewards are looked up by the base id in AchievementsTable, while completion is checked
        // by the account id in AccountAchievementsTable.
        string baseId = TrophyHelper.GetAllTrophyAchievementIdBase(isBrivotraMode, productId, lane, difficulty);
        priceWidgetTable.Add(AchievementsTable.Instance.GetRewardsJSON(baseId));

        UpdateRewardUI();
    }

    void UpdateRewardUI() {
        bool isAllTrophy = TrophyHelper.IsAllTrophy(isBrivotraMode, productId, lane, difficulty);
        string baseId = TrophyHelper.GetAllTrophyAchievementIdBase(isBrivotraMode, productId, lane, difficulty);
        string accountId = TrophyHelper.GetAllTrophyAchievementIdAccount(isBrivotraMode, productId, lane, difficulty);

        // There are three states. All trophies earned and already claimed shows only the completed
        // panel. All trophies earned but not claimed shows the claim button and the rewards.
        // Otherwise only the rewards show, with their label.
        if (isAllTrophy) {
            rewardLabel.enabled = false;

            if (AccountAchievementsTable.Instance.IsCompleted(accountId)) {
                result_completed.SetActive(true);
                result_getRewards.SetActive(false);
                result_rewards.SetActive(false);
            } else {
                result_completed.SetActive(false);
                result_getRewards.SetActive(true);
                result_rewards.SetActive(true);
            }
        } else {
            rewardLabel.enabled = true;

            result_completed.SetActive(false);
            result_getRewards.SetActive(false);
            result_rewards.SetActive(true);
        }
    }

    void GetRewardsCallback() {
        string accountId = TrophyHelper.GetAllTrophyAchievementIdAccount(isBrivotraMode, productId, lane, difficulty);

        // An achievement that is already completed makes this do nothing, so a repeated tap cannot
        // claim twice.
        if (!AccountAchievementsTable.Instance.IsCompleted(accountId)) {
            string baseId = TrophyHelper.GetAllTrophyAchievementIdBase(isBrivotraMode, productId, lane, difficulty);

            AchievementCompleteDialog.TryComplete(baseId, accountId, Locale.Strings.AchievementDialog_tutorialComplete, null, (bool isJustCompleted) => {
                // A restart happens only for a fresh claim when a dialog is assigned. Every other
                // outcome, including a claim that did not complete, redraws the panels.
                if (isJustCompleted && pregameDialogToRestart != null) {
                    pregameDialogToRestart.Restart();
                } else {
                    UpdateRewardUI();
                }
            });
        }
    }
}
