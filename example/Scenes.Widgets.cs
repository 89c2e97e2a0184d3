// The host's part: the pre-game, profile and trophy widgets with their wired fields, as their
// prefabs would hold them.
using UnityEngine;

public static partial class Scenes
{
    public static PreGameModeSelect ModeSelect(PreGameDialog pregame)
    {
        var go = new GameObject("ModeSelect");
        go.SetActive(false);
        var select = go.AddComponent<PreGameModeSelect>();
        // The selector keeps the dialog it was given. Its label and two arrow sprites are children
        // of the selector.
        select.pregame = pregame;
        select.label = Child(go, "Label").AddComponent<UILabel>();
        select.leftSprite = Child(go, "Left").AddComponent<UISprite>();
        select.rightSprite = Child(go, "Right").AddComponent<UISprite>();
        go.SetActive(true);
        return select;
    }

    public static PreGameSpeedAdjuster SpeedAdjuster()
    {
        var go = new GameObject("SpeedAdjuster");
        go.SetActive(false);
        var adjuster = go.AddComponent<PreGameSpeedAdjuster>();
        // This has the same layout as ModeSelect, but without a dialog reference.
        adjuster.label = Child(go, "Label").AddComponent<UILabel>();
        adjuster.leftSprite = Child(go, "Left").AddComponent<UISprite>();
        adjuster.rightSprite = Child(go, "Right").AddComponent<UISprite>();
        go.SetActive(true);
        return adjuster;
    }

    /// <summary>The pre-game item list: a row per product id under the grid, a filter button per filter, the list camera and the more-themes link.</summary>
    public static PregameItemFilterWidget[] ItemList(params string[] productIds)
    {
        var root = new GameObject("ItemList");
        root.SetActive(false);
        var table = root.AddComponent<PreGameItemTable>();
        table.grid = Child(root, "Grid").AddComponent<UIGrid>();
        foreach (string productId in productIds)
        {
            // There is one empty row per product id, named after the id, under the grid. An empty
            // productIds leaves the grid with no rows.
            Child(table.grid.gameObject, productId);
        }
        var camera = Child(root, "ListCamera").AddComponent<Camera>();
        var moreTheme = Child(root, "MoreTheme");
        // The array has 3 slots and is indexed by (int)filter, so All, Items and Themes must have
        // the values 0 to 2.
        var buttons = new PregameItemFilterWidget[3];
        foreach (PregameItemFilter filter in new[] { PregameItemFilter.All, PregameItemFilter.Items, PregameItemFilter.Themes })
        {
            // The button object is named after the filter, for example "ThemesButton". All three
            // buttons share the table, the list camera and the more-themes link.
            var button = Child(root, filter + "Button").AddComponent<PregameItemFilterWidget>();
            button.table = table;
            button.camera = camera;
            button.filter = filter;
            button.background = button.gameObject.AddComponent<UISprite>();
            button.label = button.gameObject.AddComponent<UILabel>();
            button.moreTheme = moreTheme;
            // Only the Themes button shows the more-themes link.
            button.showMoreThemeWidget = filter == PregameItemFilter.Themes;
            buttons[(int)filter] = button;
        }
        // The root is activated only after all three buttons are wired, so each button wakes up
        // with its fields set.
        root.SetActive(true);
        return buttons;
    }

    /// <summary>A price: the currency sprite and the value label under its scaling parent.</summary>
    public static PriceWidget PriceWidget()
    {
        var go = new GameObject("PriceWidget");
        go.SetActive(false);
        var widget = go.AddComponent<PriceWidget>();
        widget.sprite = Child(go, "Currency").AddComponent<UISprite>();
        // The value label sits two levels down, under Value/Label, so that Value can scale it.
        widget.valueLabel = Child(Child(go, "Value"), "Label").AddComponent<UILabel>();
        go.SetActive(true);
        return widget;
    }

    /// <summary>The profile screen with one tab item per tab, each with its frame and frame animation.</summary>
    public static ProfileScreen ProfileScreen()
    {
        var go = new GameObject("ProfileScreen");
        go.SetActive(false);
        var screen = go.AddComponent<ProfileScreen>();
        // tabItems is indexed by (int)tab, so the tab values must run from 0 to Length − 1.
        var tabs = (ProfileScreenTab[])System.Enum.GetValues(typeof(ProfileScreenTab));
        screen.tabItems = new ProfileScreenTabItem[tabs.Length];
        foreach (ProfileScreenTab tab in tabs)
        {
            var item = Child(go, tab + "Tab").AddComponent<ProfileScreenTabItem>();
            item.tab = tab;
            item.label = Child(item.gameObject, "Label").AddComponent<UILabel>();
            item.frame = Child(item.gameObject, "Frame").AddComponent<UISprite>();
            item.frameAnim = Child(item.frame.gameObject, "FrameAnim");
            var tween = item.frameAnim.AddComponent<TweenScale>();
            // The frame animation scales from 1.2 × 1.2 on x and y; z stays at 1.
            tween.from = new Vector3(1.2f, 1.2f, 1f);
            screen.tabItems[(int)tab] = item;
        }
        go.SetActive(true);
        return screen;
    }

    /// <summary>A trophy row in its list.</summary>
    public static ProfileTrophiesSet TrophiesSet()
    {
        // The list parent stays active. Only the row below it is built inactive.
        var list = new GameObject("TrophyList");
        var go = Child(list, "TrophySet");
        go.SetActive(false);
        var set = go.AddComponent<ProfileTrophiesSet>();
        set.nameLabel = Child(go, "Name").AddComponent<UILabel>();
        set.trophy1root = Child(go, "Trophy1");
        set.trophy2root = Child(go, "Trophy2");
        set.trophy3root = Child(go, "Trophy3");
        set.trophy1 = set.trophy1root.AddComponent<TrophyWidget>();
        set.trophy2 = set.trophy2root.AddComponent<TrophyWidget>();
        set.trophy3 = set.trophy3root.AddComponent<TrophyWidget>();
        set.dragCamera = go.AddComponent<UIDragCamera>();
        // A trophy row's mode label has no icon.
        set.modeLabel = ModeLabel(go, false);
        set.difficultyLabel = Child(go, "Difficulty").AddComponent<DifficultyLabel>();
        set.difficultyLabel.label = set.difficultyLabel.gameObject.AddComponent<UILabel>();
        set.productIcon = Child(go, "Icon").AddComponent<ProductIcon>();
        set.productIcon.sprite = set.productIcon.gameObject.AddComponent<UISprite>();
        set.rankSprite = Child(go, "Rank").AddComponent<RankSprite>();
        set.rankSprite.sprite = set.rankSprite.gameObject.AddComponent<UISprite>();
        set.allCombo = Child(go, "AllCombo");
        set.allPerfect = Child(go, "AllPerfect");
        set.allBrivotra = Child(go, "AllBrivotra");
        go.SetActive(true);
        return set;
    }

    /// <summary>The trophy window under its parent: three trophies with counts, the reward row and the claim controls.</summary>
    public static TrophyWindow TrophyWindow(GameObject parent)
    {
        var go = Child(parent, "TrophyWindow");
        go.SetActive(false);
        var window = go.AddComponent<TrophyWindow>();
        // Trophy writes each count label straight into the window's field through its out
        // parameter.
        window.clearWidget = Trophy(go, "Clear", out window.clearCount);
        window.allComboWidget = Trophy(go, "AllCombo", out window.allComboCount);
        window.allPerfectOrBrivotraWidget = Trophy(go, "AllPerfect", out window.allPerfectOrBrivotraCount);
        window.getRewardLabel = Child(go, "GetRewardLabel").AddComponent<UILabel>();
        window.completedLabel = Child(go, "CompletedLabel").AddComponent<UILabel>();
        window.rewardLabel = Child(go, "RewardLabel").AddComponent<UILabel>();
        window.modeLabel = ModeLabel(go, true);
        // The window's modeIcon is the same component as its mode label's icon.
        window.modeIcon = window.modeLabel.icon;
        window.result_completed = Child(go, "Completed");
        window.result_getRewards = Child(go, "GetRewards");
        window.result_rewards = Child(go, "Rewards");
        window.priceWidgetTable = window.result_rewards.AddComponent<PriceWidgetTable>();
        window.priceWidgetTable.grid = Child(window.result_rewards, "Grid").AddComponent<UIGrid>();
        // Price widgets for the reward grid are made from a prefab built from a freshly made
        // PriceWidget.
        window.priceWidgetTable.widgetPrefab = PlayerLoop.MakePrefab(PriceWidget().gameObject).GetComponent<PriceWidget>();
        go.SetActive(true);
        return window;
    }

    /// <summary>
    /// The trophy sits on a child named by name, with its sprite on the same object. Its count
    /// label is a "Count" child under it.
    /// </summary>
    static TrophyWidget Trophy(GameObject parent, string name, out UILabel count)
    {
        var trophy = Child(parent, name).AddComponent<TrophyWidget>();
        trophy.sprite = trophy.gameObject.AddComponent<UISprite>();
        count = Child(trophy.gameObject, "Count").AddComponent<UILabel>();
        return trophy;
    }

    /// <summary>
    /// The label goes on a "Mode" child. Only when withIcon is true does it also get a "ModeIcon"
    /// child with a sprite; otherwise icon is not assigned here.
    /// </summary>
    static ModeLabel ModeLabel(GameObject parent, bool withIcon)
    {
        var modeLabel = Child(parent, "Mode").AddComponent<ModeLabel>();
        modeLabel.label = modeLabel.gameObject.AddComponent<UILabel>();
        if (withIcon)
        {
            modeLabel.icon = Child(modeLabel.gameObject, "ModeIcon").AddComponent<ModeIcon>();
            modeLabel.icon.sprite = modeLabel.icon.gameObject.AddComponent<UISprite>();
        }
        return modeLabel;
    }
}
