/*
 * Shows a message in a Text field and clears it whenever the popup is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrineTra
{
    public class PopUpUI : MonoBehaviour 
    {
        public Text msg;

        public void SetMessage(string text)
        {
            msg.text = text;
        }

        void OnDisable()
        {
            msg.text = string.Empty;
        }
	}
}
