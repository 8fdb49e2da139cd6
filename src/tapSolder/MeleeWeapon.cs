/*
 * Short-lived trigger hitbox for a melee swing. Activate records the owner's tag and damage,
 * enables the object and starts a timer that disables it after timeToDestroy seconds.
 * OnTriggerEnter2D damages the first ICharacter it touches and disables the hitbox early.
 */
using System.Collections;
using UnityEngine;

namespace tapSolder
{
    public class MeleeWeapon : MonoBehaviour
    {
#pragma warning disable 649
        [SerializeField] private float timeToDestroy = 1f;   
#pragma warning restore 649

        private float damage;
        private Coroutine deactivateCoroutine;
        private string ownerTag;

        public string OwnerTag => ownerTag;
        
        public void Activate(string gameObjectTag, float damage)
        {
            ownerTag = gameObjectTag;
            this.damage = damage;

            gameObject.SetActive(true);
            // Pairs with the opposite 0.001 shift in DeactivateWeapon, so an activate followed by
            // a deactivate leaves the object where it started.
            gameObject.transform.position += Vector3.left * 0.001f;
            StartCoroutine(DeactivateCorutine());
        }

        private IEnumerator DeactivateCorutine()
        {
            yield return new WaitForSeconds(timeToDestroy);
            DeactivateWeapon();
        }
        
        public void DeactivateWeapon()        
        {
            if (deactivateCoroutine != null)
            {            
                StopCoroutine(deactivateCoroutine);
                deactivateCoroutine = null;
            }
            
            gameObject.SetActive(false);
            gameObject.transform.position += -Vector3.left * 0.001f;
        }
        
        /// <summary>
        /// Colliders sharing the owner's tag are ignored, and Shield-tagged ones are ignored too
        /// when the owner is "Player". For any other owner, touching a Shield that has no
        /// ICharacter ends the swing without dealing damage.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.CompareTag(ownerTag) ||
                (collider.gameObject.CompareTag("Shield") && ownerTag == "Player"))
            {
                return;
            }
            var character = collider.GetComponent<ICharacter>();
            if (character != null)
            {
                character.GetDamage(damage);
                DeactivateWeapon();
            }
            else
            {
                if(collider.gameObject.CompareTag("Shield") && ownerTag != "Player")
                {
                    DeactivateWeapon();
                }
            }
        }
    }
}
