using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PolicyPopup
{
    /// <summary>
    /// Holds the links of the loaded document, each as a child button named after its label that
    /// opens its URL.
    /// </summary>
    public class HypertextContainer : MonoBehaviour
    {
        private List<GameObject> links = new List<GameObject>();

        public void Clear()
        {
            foreach (GameObject link in links)
            {
                Destroy(link);
            }
            links.Clear();
        }

        public void Add(string label, string url)
        {
            GameObject link = new GameObject(label, typeof(RectTransform));
            link.transform.SetParent(transform, false);
            link.AddComponent<Text>().text = label;
            link.AddComponent<Button>().onClick.AddListener(() => Application.OpenURL(url));
            links.Add(link);
        }
    }
}
