using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// Base of the scene-wide managers: Instance is the one in the scene or, when there is none, a
    /// new GameObject named after T carrying T.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // Unity's null check: a destroyed instance (after a scene change) is looked up again.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Whether an instance exists, without creating one.
        /// </summary>
        public static bool IsAwake
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance != null;
            }
        }
    }
}
