/*
 * Asset holding attack scenarios. Each scenario has a name string, a NameScenarioEnum key and a
 * list of parts, and each part pairs a spawn DirectionPointEnum with a TypeEmptyEnum value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "AttackScenarioConfig", menuName = "Data/AttackScenarioConfig")]
    public class AttackScenarioConfig : ScriptableObject
    {
        public AttackScenario[] AttackScenarios;
    }

    [Serializable]
    public class AttackScenario
    {
        public string NameScenario;
        public NameScenarioEnum Scenario;

        /// <summary>
        /// Initialized inline so that a newly constructed scenario never has a null part list.
        /// </summary>
        public List<PartAttackScenario> AttackParts = new List<PartAttackScenario>();
    }

    [Serializable]
    public class PartAttackScenario
    {
        public DirectionPointEnum DirectionSpawn;
        public TypeEmptyEnum TypeEmpty;

        public PartAttackScenario()
        {
        }
    }
}
