/*
 * Builds and runs one dialog. Show asks GlobalManager for a new instance, and SetData fills in the
 * labels, icon and layout and creates one MsgBoxItem button per label, each holding its index. A
 * button press or the hardware back key calls Callback, which stores the index and plays a grow
 * tween for positive labels or a shrink tween otherwise. When the tween ends, AnimateDone destroys
 * the dialog and runs the action at the stored index. Show does nothing while
 * GlobalManager.instance is null.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIMsgBox : MonoBehaviour
{
    internal bool isDestroyed = false;

    public GameObject buttonPrefab;
    public UILabel title;
    public UILabel message;
    public UIGrid grid;
    public GameObject windowBG;

    public TweenScale tweenScale;

    public UISprite icon;
    public UIStretch iconStretch;
    public UITexture iconTexture;

    private bool isFinishing = false;
    /// <summary>
    /// Stays 0 until Callback sets it, so AnimateDone runs the first action if it is reached
    /// without a press.
    /// </summary>
    private int finishButtonIndex = 0;
    
    private float finishDuration = 0.25f;
    /// <summary>
    /// These are lowercase substrings matched with Contains, so any label containing one counts as
    /// positive, e.g. "OK" or "Play again".
    /// </summary>
    private string[] positiveLabels = new string[]{"ok","yes","play","free","buy","today","info","resume","quit","option","restart"};
    private string[] buttons;
    private Action[] actions;

    public static void Show(string title, string message, string button1, Action action1, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
    {
        Show(title, message, new string[]{ button1 }, new Action[]{ action1 }, mini, icon, iconTexture, alignToRight);
    }
    
    public static void Show(string title, string message, string button1, Action action1, string button2, Action action2, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
    {
        Show(title, message, new string[]{ button1, button2 }, new Action[]{ action1, action2 }, mini, icon, iconTexture, alignToRight);
    }

    public static void Show(string title, string message, string[] buttons, Action[] actions, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
    {
        if(GlobalManager.instance == null)
        {
            return;
        }
        UIMsgBox newUIMsgBox = GlobalManager.instance.CreateUIMessageBox();
        newUIMsgBox.SetData(title, message, buttons, actions, mini, icon, iconTexture, alignToRight);
    }

	/// <summary>
	/// Finishes every open dialog at once without animation. Each one runs the action at its stored
	/// index, which is 0 if no button was pressed.
	/// </summary>
	public static void TryCloseAll()
	{
        var ms = FindObjectsOfType<UIMsgBox>();
        if (ms != null)
            foreach (var m in ms)
                m.AnimateDone();
	}

	// Play positive message prompt animation
	private void AnimatePositiveDone()
    {
		tweenScale.Reset();
		tweenScale.method = UITweener.Method.EaseIn;
		tweenScale.steeperCurves = true;
		tweenScale.from = Vector3.one;
		tweenScale.to = new Vector3(1.5f, 1.5f, 1f);
		tweenScale.duration = finishDuration;
		tweenScale.Play(true);
		// The receiver and callback name make AnimateDone run when the 0.25 s scale-up to 1.5x
		// ends. The negative version is identical except it shrinks to zero.
		tweenScale.eventReceiver = gameObject;
		tweenScale.callWhenFinished = "AnimateDone";
    }
    
    // Play negative message prompt animation
    private void AnimateNegativeDone()
    {
        tweenScale.Reset();
        tweenScale.method = UITweener.Method.EaseIn;
        tweenScale.steeperCurves = true;
        tweenScale.from = Vector3.one;
		tweenScale.to = new Vector3(0f, 0f, 1f);
		tweenScale.duration = finishDuration;
		tweenScale.Play(true);
		tweenScale.eventReceiver = gameObject;
		tweenScale.callWhenFinished = "AnimateDone";
    }

	private void AnimateDone()
	{
        // Unity defers Destroy to the end of the frame, so actions can still be read after this
        // call.
        Destroy(gameObject);
		Action action = actions[finishButtonIndex];
		if(action!=null)
			action();
	}


    void Awake()
    {
        // Registered for the dialog's lifetime and removed in OnDestroy. The back key acts like
        // pressing button 0.
        HardwareBack.Register(SignalBack, -10, false);
    }

    void OnDestroy()
    {
        isDestroyed = true;
        HardwareBack.Unregister(SignalBack);
    }

    void SignalBack()
    {
        Callback(0);
    }
 
    // Checks for positive labels
    private bool IsPositiveLabel(string label)
    {
        for(int i = 0, imax = positiveLabels.Length; i < imax; ++i)
        {
            if (label.Contains(positiveLabels[i]))
            {
                return true;
            }
        }
        return false;
    }

	// Play animations and destroy on click
    internal void Callback(int buttonIndex)
    {
        finishButtonIndex = buttonIndex;
        isFinishing       = true;

        // The label is lowercased before matching. For example, "Cancel" becomes "cancel", matches
        // no positive word, and so plays the shrink animation.
        var normalized = buttons[buttonIndex].ToLower();

        if (IsPositiveLabel(normalized))
        {
            AnimatePositiveDone();
        }
        else
        {
            AnimateNegativeDone();
        }
    }

    void SetData(string title, string message, string[] buttons, Action[] actions, bool mini, string iconSprite, Texture2D iconTexture, bool alignToRight)
    {
        // Invalid input destroys the new dialog instead of showing it, and no action runs.
        if (buttons == null || actions == null || buttons.Length == 0 || actions.Length == 0 || buttons.Length != actions.Length)
        {
            Destroy(gameObject);
            return;
        }

        // Mini layout narrows the background to 318 wide and wraps the message at 255, shifted to
        // x -127.
        if(mini)
        {
            Vector3 scale = windowBG.transform.localScale;
            scale.x = 318;
            windowBG.transform.localScale = scale;
            
            this.message.lineWidth = 255;

            Vector3 newPosition = this.message.gameObject.transform.localPosition;
            newPosition.x = -127;
            this.message.gameObject.transform.localPosition = newPosition;
        }

        // Without a sprite name, a given texture is shown and the sprite hidden; with neither, the
        // texture component is removed. With a sprite name, the texture is removed and the sprite
        // is sized instead.
        if(String.IsNullOrEmpty(iconSprite))
        {
            if(iconTexture == null)
            {
                Destroy(this.iconTexture);
            }
            else
            {
                this.iconTexture.mainTexture = iconTexture;
                icon.gameObject.SetActive(false);
            }
        }
        else
        {
            Destroy(this.iconTexture);
            iconStretch.enabled = false;

            icon.spriteName = iconSprite;
            icon.MakePixelPerfect();
            Vector3 sc = icon.transform.localScale;
            // Keeps the pixel-perfect aspect ratio. For example, an 80 by 40 sprite gives
            // relativeSize (2, 1), after which the height is set to 40.
            iconStretch.relativeSize = new Vector2(sc.x / sc.y, 1f);
            iconStretch.enabled = true;
        
            sc.y = 40f;
            icon.transform.localScale = sc;
        }

        this.buttons = buttons;
        this.actions = actions;

        this.title.text   = title;
        this.message.text = message;

        for (int i = 0; i < buttons.Length; i++)
        {
            AddButton(i, buttons[i]);
        }

        // Shifts the grid right by the unused cells, out of 4 in full layout and 2 in mini. For
        // example, three buttons in full layout move one cellWidth.
        if(alignToRight)
        {
            if(mini)
            {
                grid.transform.localPosition += new Vector3((2 - buttons.Length) * grid.cellWidth, 0f, 0f);
            }
            else
            {
                grid.transform.localPosition += new Vector3((4 - buttons.Length) * grid.cellWidth, 0f, 0f);
            }
        }
    }

    void AddButton(int index, string label)
    {
        GameObject button = Instantiate(buttonPrefab);

        MsgBoxItem item = button.GetComponent<MsgBoxItem>();
        item.msgBox     = this;
        item.Setup(index, label);
        
        item.transform.parent        = grid.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale    = Vector3.one;
        
        // An empty label hides its button but keeps its index, so actions stay aligned with
        // buttons.
        if(string.IsNullOrEmpty(label))
        {
            button.SetActive(false);
        }

        grid.Reposition();
    }

    void Update()
    {
    }
}
