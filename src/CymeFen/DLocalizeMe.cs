/*
 * On Start, fills the required UI Text with the string for code, taken from the assigned
 * textSource or, when none is assigned, from the shared DLocalizationManager instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CymeFen
{

    [RequireComponent(typeof(Text))]
    public class DLocalizeMe : MonoBehaviour
    {
        public DTextSource textSource;

        public string code;

        void Start()
        {
            if (textSource != null)
            {
                GetComponent<Text>().text = textSource.GetLocalText(code);
            }
            else
            {
                GetComponent<Text>().text = DLocalizationManager.Instance.GetLocalText(code);
            }
        }
    }
}
