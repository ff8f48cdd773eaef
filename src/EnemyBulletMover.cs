/*
 * Launches a projectile forward with a single impulse and destroys it on any collision or trigger
 * contact, or after Lifetime seconds. When the contact is tagged Player or CharPlayer, `damage` is
 * first taken from the player through GameManager.
 */
using UnityEngine;
/// <summary>
/// Enemy Bullet mover script.
/// </summary>
public class EnemyBulletMover : MonoBehaviour
{
    public int Lifetime;

    public float Speed = 80f;

    public float damage = 10f;

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject, Lifetime);

        // ForceMode.Impulse gives the whole push at once, so the bullet needs a Rigidbody and gets
        // no further thrust after Start.
        GetComponent<Rigidbody>().AddForce(transform.forward * Speed, ForceMode.Impulse);
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("CharPlayer"))
        {
            GameManager.instance.ReducePlayerHealth(damage);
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

        Destroy(gameObject);
    }
}
