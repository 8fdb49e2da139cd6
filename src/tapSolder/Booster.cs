/*
 * Base asset for boosters: it holds display data, action time and reload time, with empty Activate
 * and Deactivate hooks that subclasses override as needed.
 */
using UnityEngine;

namespace tapSolder
{
    public abstract class Booster : ScriptableObject
    {
        public string NameBooster;
        public string DescriptionBooster;
        public Sprite BoosterSprite;
        public float ActionTime = 1;
        public TypeBoosterEnum TypeBooster;
        public float TimeReload;
        public virtual void Activate() { }
        public virtual void Deactivate() { }
    }
}
