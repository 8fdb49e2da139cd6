/*
 * On Start, fills the required TextMeshProUGUI with the string for code, taken from the assigned
 * textSource or, when none is assigned, from the shared DLocalizationManager instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CymeFen
{

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class DLocalizeMeTextMesh : MonoBehaviour
    {
        public DTextSource textSource;

        public string code;

        void Start()
        {
            if (textSource != null)
            {
                GetComponent<TextMeshProUGUI>().text = textSource.GetLocalText(code);
            }
            else
            {
                GetComponent<TextMeshProUGUI>().text = DLocalizationManager.Instance.GetLocalText(code);
            }
        }
    }
}
