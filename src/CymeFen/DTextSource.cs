using System.Collections.Generic;
using UnityEngine;

namespace CymeFen
{
    /// <summary>
    /// A table of texts read from a tab-separated text resource: the first row is "code" and the
    /// language codes, each further row a key and its texts in those languages.
    /// </summary>
    public class DTextSource : MonoBehaviour
    {
        public string resource;
        public bool runtimeLanguageDefinition;
        public string language;

        private List<string> languages = new List<string>();
        private Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

        /// <summary>
        /// A source placed in a scene initializes itself. The manager's created instance wakes
        /// before its resource is set and is initialized by the manager instead.
        /// </summary>
        void Awake()
        {
            if (!string.IsNullOrEmpty(resource))
            {
                Init();
            }
        }

        public void Init()
        {
            languages.Clear();
            texts.Clear();

            TextAsset asset = Resources.Load<TextAsset>(resource);
            if (asset != null)
            {
                string[] lines = asset.text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].TrimEnd('\r');
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    string[] cells = line.Split('\t');
                    if (languages.Count == 0)
                    {
                        for (int j = 1; j < cells.Length; j++)
                        {
                            languages.Add(cells[j]);
                        }
                    }
                    else
                    {
                        texts[cells[0]] = cells;
                    }
                }
            }

            if (runtimeLanguageDefinition)
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        language = "en";
                        break;
                    case SystemLanguage.Russian:
                        language = "ru";
                        break;
                    default:
                        // Any other language reads the table's first one.
                        language = languages.Count > 0 ? languages[0] : "en";
                        break;
                }
            }
        }

        /// <summary>
        /// The text in the current language, else in the table's first language, else the code.
        /// </summary>
        public string GetLocalText(string code)
        {
            string[] cells;
            if (code == null || !texts.TryGetValue(code, out cells))
            {
                return code;
            }
            int index = languages.IndexOf(language) + 1;
            if (index > 0 && index < cells.Length && cells[index].Length > 0)
            {
                return cells[index];
            }
            if (cells.Length > 1 && cells[1].Length > 0)
            {
                return cells[1];
            }
            return code;
        }
    }
}
