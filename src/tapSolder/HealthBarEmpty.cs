/*
 * Sets its object's x scale each frame to currentHealth / maxHealth of the x scale it had at
 * Awake. An original scale of 2 at 30 of 100 health gives 0.6, and health below zero gives a
 * negative scale.
 */
using UnityEngine;

namespace tapSolder
{
    public class HealthBarEmpty : MonoBehaviour
    {
        public float maxHealth;
        public float currentHealth;
        private float originalScale;

        public void Awake()
        {
            originalScale = gameObject.transform.localScale.x;
        }
        public void Init(float maxHealth, float currentHealth)
        {
            this.maxHealth = maxHealth;
            this.currentHealth = currentHealth;
        }

        public void Update()
        {
            Vector3 localScale = gameObject.transform.localScale;
            
            localScale.x = (currentHealth / maxHealth) * originalScale;

            gameObject.transform.localScale = localScale;
        }
    }
}
