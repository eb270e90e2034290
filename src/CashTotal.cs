/*
 * Sets the text of the GUI object on this same game object.
 */
using UnityEngine;

public class CashTotal : MonoBehaviour
{
    public void SetText(string text)
    {
        gameObject.GetComponent<GUIEd_Object>()._object.guiText = text.ToString();
    }
}
