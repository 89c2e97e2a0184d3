/*
 * Displays one song's trophy record and starts that song when clicked. Set stores the meta and
 * fills the name, mode, difficulty, icon, rank and the all-combo, all-perfect and all-Brivotra
 * badges; OnClick reads the stored meta to either show the lock dialog or load the level settings
 * into TheGame and open the pre-game dialog.
 */
using UnityEngine;

public class ProfileTrophiesSet : MonoBehaviour
{
    public UILabel nameLabel;    
    public GameObject trophy1root;
    public GameObject trophy2root;
    public GameObject trophy3root;
    public UIDragCamera dragCamera;

    public ModeLabel modeLabel;
    public DifficultyLabel difficultyLabel;

    public TrophyWidget trophy1;
    public TrophyWidget trophy2;
    public TrophyWidget trophy3;


    [System.NonSerialized] public TrophySetMeta meta;
    public ProductIcon productIcon;

    public RankSprite rankSprite;

    public GameObject allCombo;
    public GameObject allPerfect;
    public GameObject allBrivotra;

    public void Set(TrophySetMeta meta)
    {
        this.meta = meta;

        nameLabel.text = ProductsTable.Instance.GetDisplayName(meta.productId);
        modeLabel.Set(meta.isBrivotraMode, true);
        difficultyLabel.Set(meta.difficulty, true);
        productIcon.Set(meta.productId);

        // The rank sprite appears only for cleared sets, and its rank is set only then.
        rankSprite.gameObject.SetActive(meta.cleared);
        if (meta.cleared)
        {
            rankSprite.SetRank(meta.rank);
        }

        allCombo.SetActive(meta.allCombo);
        allPerfect.SetActive(meta.allPerfect);
        allBrivotra.SetActive(meta.allThapter);
    }

    private void OnClick()
    {
        if (string.IsNullOrEmpty(meta.productId))
        {
            return;
        }

        // Nothing happens if the product has no sequence file attribute for this lane count and
        // difficulty.
        if (!ProductsTable.Instance.HasAttribute(meta.productId, GameModeKeys.GetSequenceFileKey(meta.lanes, meta.difficulty)))
        {
            return;
        }

        if (ProductLocker.IsLockedSong(meta.productId, meta.lanes, meta.difficulty))
        {
            ProductLocker.ShowDialog(meta.productId, meta.lanes, meta.difficulty);
        }
        else
        {
            // The parent panel is hidden while the pre-game dialog is open and shown again from
            // the dialog's callback.
            this.gameObject.transform.parent.gameObject.SetActive(false);

            TheGame.LevelId = this.meta.productId;
            TheGame.Mode = this.meta.lanes;
            TheGame.Difficulty = this.meta.difficulty;
            TheGame.IsBrivotraMode = this.meta.isBrivotraMode;
            PreGameDialog.Show(meta.productId, meta.isBrivotraMode, () =>
            {
                this.gameObject.transform.parent.gameObject.SetActive(true);
            });
        }
    }
}
