/*
 * Base asset for an upgrade: display data plus per-level cost and value entries.
 */
using UnityEngine;

namespace tapSolder
{
    public abstract class Upgrade : ScriptableObject
    {
        public string NameUpgrade;
        public string DescriptionUpgrade;
        public Sprite UpgradeSprite;
        public TypeUpgradeEnum TypeUpgrade;
        public UpgradeInfo[] upgradeLevel;


        /// <summary>
        /// Levels are 1-based: level 1 reads upgradeLevel[0], and level 0 or below returns 0. A
        /// level above the array length throws IndexOutOfRangeException. GetCost follows the same
        /// rule.
        /// </summary>
        public virtual float GetValueUpgrade(int levelUpgrade)
        {
             if(levelUpgrade > 0)
             {
                return upgradeLevel[levelUpgrade - 1].value;
             }
             else
             {
                 return 0;
             }
            
        }

        public virtual int GetCost(int levelUpgrade)
        {
            if (levelUpgrade > 0)
            {
                return upgradeLevel[levelUpgrade - 1].cost;
            }
            else
            {
                return 0;
            }           
        }
    }
}
