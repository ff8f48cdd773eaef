/*
 * Launches a missile forward with one impulse and destroys it on contact or after Lifetime
 * seconds. If the contact is tagged Player or CharPlayer, the player is damaged through
 * GameManager first. An optional collisionEffect is spawned at the hit and removed after two
 * seconds.
 */
using UnityEngine;
/// <summary>
/// Enemy Missile mover script.
/// </summary>
public class EnemyMissileMover : MonoBehaviour
{
    public int Lifetime;

    public GameObject collisionEffect;

    public float Speed = 80f;

    public float damage=10f;

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject, Lifetime);

        GetComponent<Rigidbody>().AddForce(transform.forward * Speed, ForceMode.Impulse);
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("Player"))
        {
            GameManager.instance.ReducePlayerHealth(damage);
        }

        if (other.transform.CompareTag("CharPlayer"))
        {
            GameManager.instance.ReducePlayerHealth(damage);
        }

        if (collisionEffect)
        {
            // A solid collision places the effect at the first contact point, while the trigger
            // path below uses the missile's own position, since a trigger reports no contacts.
            GameObject g=Instantiate(collisionEffect, other.contacts[0].point, transform.rotation);

            Destroy(g, 2f);
        }
         
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            GameManager.instance.ReducePlayerHealth(damage);
        }

        else if (other.transform.CompareTag("CharPlayer"))
        {
            GameManager.instance.ReducePlayerHealth(damage);
        }

        if (collisionEffect)
        {
            GameObject g = Instantiate(collisionEffect, transform.position, transform.rotation);

            Destroy(g, 2f);
        }

        Destroy(gameObject);
    }
}
