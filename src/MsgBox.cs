/*
 * Static entry points that open a dialog through UIMsgBox. Each helper picks the button labels and
 * forwards the title, message, callbacks and layout flags. Two-button helpers pass the negative
 * button first, so its label and action sit at index 0. A separate private path keeps a
 * label-to-action map guarded by the showing flag: the ShowNative overloads fill the map, and
 * ButtonClicked runs the chosen action and resets both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MsgBox : MonoBehaviour
{

	/// <summary>
	/// Set by a ShowNative overload and cleared by ButtonClicked. While it is true, further
	/// ShowNative calls return without touching the map.
	/// </summary>
	private static bool showing = false;
	
	public static void OneOption(string title, string message, string option, Action action, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		UIMsgBox.Show(title, message, option, action, mini, icon, iconTexture, alignToRight);
	}


	public static void TwoOptions(string title, string message, string positiveOption, string negativeOption, Action positiveAction, Action negativeAction, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		// The negative pair is passed first, so it becomes button 0, which is the index UIMsgBox's
		// hardware-back handler selects.
		UIMsgBox.Show(title, message, negativeOption, negativeAction, positiveOption, positiveAction, mini, icon, iconTexture, alignToRight);
	}

	public static void OK(string title, string message, Action ok, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		// Uses a literal label when no locale strings are loaded. The other helpers read
		// Locale.Strings directly.
		if(Locale.Strings == null)
		{
			UIMsgBox.Show(title, message, "OK", ok, mini, icon, iconTexture, alignToRight);
		}
		else
		{
			UIMsgBox.Show(title, message, Locale.Strings.ok, ok, mini, icon, iconTexture, alignToRight);
		}
	}
	
	public static void Retry(string title, string message, Action retry, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		UIMsgBox.Show(title, message, Locale.Strings.retry, retry, mini, icon, iconTexture, alignToRight);
	}
	
	public static void OKCancel(string title, string message, Action ok, Action cancel, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		UIMsgBox.Show(title, message, Locale.Strings.cancel, cancel, Locale.Strings.ok, ok, mini, icon, iconTexture, alignToRight);
	}
	
	public static void RetryCancel(string title, string message, Action retry, Action cancel, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		UIMsgBox.Show(title, message, Locale.Strings.cancel, cancel, Locale.Strings.retry, retry, mini, icon, iconTexture, alignToRight);
	}

	public static void YesNo(string title, string message, Action yes, Action no, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false)
	{
		UIMsgBox.Show(title, message, Locale.Strings.no, no, Locale.Strings.yes, yes, mini, icon, iconTexture, alignToRight);
    }

	public static void Show(string title, string message, string[] buttons, Action[] actions, bool mini = false, string icon = null, Texture2D iconTexture = null, bool alignToRight = false) 
	{
        UIMsgBox.Show(title, message, buttons, actions, mini, icon, iconTexture, alignToRight);
	}



	private static void ShowNative(string title, string message, string button1, Action action1)
	{
		if(showing) 
			return;

		map.Clear();
		map.Add(button1, action1);
		
		showing = true;
	}


	private static void ShowNative(string title, string message, string[] buttons, Action[] actions)
	{
		if(showing) 
			return;
		
		// Rejects null, empty or mismatched arrays, leaving showing false and the previous map
		// untouched.
		if(buttons == null || actions == null || buttons.Length == 0 || buttons.Length != actions.Length) 
			return;
		
		map.Clear();
		for(int i= 0; i< buttons.Length; i++)
		{
			// Dictionary.Add throws if two buttons share a label, so labels must be distinct.
			map.Add(buttons[i], actions[i]);
		}
		
		showing = true;
	}

	private static void ShowNative(string title, string message, string button1, Action action1, string button2, Action action2)
	{
		if(showing) 
			return;
		
		map.Clear();
		map.Add(button1, action1);
		map.Add(button2, action2);
		
		showing = true;
	}

	private static void ShowNative(string title, string message, string button1, Action action1, string button2, Action action2, string button3, Action action3)
	{
		if(showing) 
			return;
		
		map.Clear();
		map.Add(button1, action1);
		map.Add(button2, action2);
		map.Add(button3, action3);

		showing = true;
	}

	/// <summary>
	/// Keys are the visible button labels, so ButtonClicked finds the action from the text passed
	/// to it.
	/// </summary>
	private static readonly Dictionary<string, Action> map = new Dictionary<string, Action>();
	
	/// <summary>
	/// Runs the stored action if the label is present and its action is non-null. It then clears
	/// the map and resets showing even when the label is unknown, so the next ShowNative call is
	/// accepted.
	/// </summary>
	private static void ButtonClicked(string button)
	{
		Action action;
		if(map.TryGetValue(button, out action))
		{
			if(action != null)
			{
				action();
			}
		}

		map.Clear();
		showing = false;
	}
}
