/*
 * Provides one shared localization text source: on first use it looks for one in the scene and, if
 * none exists, creates one on a new GameObject and sets it up before returning it.
 */
using UnityEngine;

namespace CymeFen
{
    public class DLocalizationManager : DTextSource
    {
        private static DLocalizationManager instance;

        public static DLocalizationManager Instance
        {
            get
            {
                // Unity's null check also matches destroyed objects, so a destroyed instance is
                // looked up again.
                if (instance == null)
                {
                    instance = FindObjectOfType<DLocalizationManager>();
                }
                if (instance == null)
                {
                    instance = new GameObject("Auto_DLocalizationManager").AddComponent<DLocalizationManager>();
                    instance.resource = "Localization";
                    instance.runtimeLanguageDefinition = true;
                    // Init is called only after resource and runtimeLanguageDefinition are
                    // assigned.
                    instance.Init();
                }
                return instance;
            }
        }
    }
}
