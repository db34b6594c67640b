using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This is a helper monobehaviour that when put on a game object with
/// a UnityEngine.UI.Text component, it will make sure any spaces in the text are unbreakable 
/// </summary>
[RequireComponent(typeof(Text))]
public class NonBreakingSpaceTextComponent : MonoBehaviour
{
    public static readonly string no_breaking_space = "\u00A0";
    protected Text mytext;


    // Use this for initialization
    void Start()
    {
        mytext = GetComponent<Text>();
        // The check below replaces spaces only when some exist. After replacement, setting the
        // text again finds none, which stops repeated re-dirtying.
        mytext.RegisterDirtyVerticesCallback(SetMyText);

    }
	
	public void SetMyText()
	{
		if(mytext.text.Contains(" "))
		{
			mytext.text = mytext.text.Replace(" ", no_breaking_space);
		}
			
	}
}
