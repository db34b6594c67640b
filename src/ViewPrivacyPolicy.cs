/*
 * Shows the privacy policy in the current language and records the user's choice. Start hides
 * every child of Info1 and Info2, then activates in each the "Scroll View_" child named after the
 * current language, or the en one if that child is absent. The OK button stores the PrivacyPolicy
 * flag and sends the privacy request event, while Cancel only shows a localized disagree prompt.
 */
using UnityEngine;

public class ViewPrivacyPolicy : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < transform.Find("Info1").childCount; i++)
        {
            transform.Find("Info1").GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < transform.Find("Info2").childCount; i++)
        {
            transform.Find("Info2").GetChild(i).gameObject.SetActive(false);
        }
        // The enum's name becomes the child suffix; for example, a value en matches "Scroll
        // View_en".
        string language = COMMON.Languages.CurrentLanguageType.ToString();
        Transform info1 = transform.Find("Info1/Scroll View_" + language);
        if (null != info1)
        {
            info1.gameObject.SetActive(true);
        }
        else
        {
            // If the en child is also missing, Find returns null and this line throws.
            transform.Find("Info1/Scroll View_" + COMMON.BRIRERELLanguageType.en).gameObject.SetActive(true);
        }

        Transform info2 = transform.Find("Info2/Scroll View_" + language);
        if (null != info2)
        {
            info2.gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Info2/Scroll View_" + COMMON.BRIRERELLanguageType.en).gameObject.SetActive(true);
        }
    }

    public void OnOKButton()
    {
        BRIRERELPlayerPrefs.SetInt("PrivacyPolicy", 1);
        COMMON.EventMachine.SendEvent((System.Enum)COMMON.CommonEventID.Event_PrivicayRequest);
    }
    public void OnCancelButton()
    {
        COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("agreement_notification_disagree_text"));
    }
}
