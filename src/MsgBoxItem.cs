using UnityEngine;
 
public class MsgBoxItem : MonoBehaviour
{
    internal UIMsgBox msgBox;

    /// <summary>
    /// Position in the owning box's buttons array, passed back on click.
    /// </summary>
    private int index;
    
    public UILabel label;
    public UIPanel panel;

	void Awake() 
    {
        // Removes the item's own UIPanel so its widgets are drawn by the box's panel.
        Destroy(panel);
	}
 
    // Sets up a new item when it is shown
    public void Setup(int index, string text) 
    {
        this.index = index;
        label.text = text;
    }

    // Destroy message prompt when button is pressed
    public void Call()
    {
        msgBox.Callback(index);
    }

}
