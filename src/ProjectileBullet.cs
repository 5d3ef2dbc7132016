using PathologicalGames;
using UnityEngine;

public class ProjectileBullet : MonoBehaviour {

    //Self references
    private Transform Self;
    private Rigidbody RB;
    
    public string CollisionMask; //The layer mask to know which target is allowed to affect
    public int LayerIndex;
    
    //Audio
    private AudioSource Audio;
    public AudioClip FireSound;
    
    [Header("Bullet Properties")]
    public float BulletDamage = 10f; //Extra variable to know current bullet damage
    public float DestroyTime = 2f; //Extra variable to set current bullet destruction delay

    //Explosion parameters
    [Header("Explosion Properties")]
    public bool isExplosive;
    public float ExplosionRadius;
    public AudioClip ExplosionSound;
    private bool Exploded = false;

    void Awake(){
        //Pickup references
        Self = GetComponent<Transform>();
        RB = GetComponent<Rigidbody>();
        Audio = GetComponent<AudioSource>();
    }
    
    //Start shoot sound
    void OnEnable() {
        Audio.PlayOneShot(FireSound);
    }

    //Explosion sound and check if AI is inside explosion radius
    private void ActivateExplosion() {
        //Play explosion sound
        Audio.PlayOneShot(ExplosionSound);
        
        //Make damage in Radius
        Vector3 center = Self.position;
        // For explosive bullets LayerIndex is a bitmask from ProjectileWeapon, as OverlapSphere
        // needs.
        Collider[] hitColliders = Physics.OverlapSphere(center, ExplosionRadius, LayerIndex);
        
        for(int i = 0; i < hitColliders.Length; i++) {
            if(hitColliders[i].GetComponent<AIBehaviour>()) {
                hitColliders[i].GetComponent<AIBehaviour>().ReceiveDamage(BulletDamage);
            }
        }
    }

    //When hiting a target, do damage and despawn projectile instead of destroying (Object pooling)
    void OnTriggerEnter (Collider Col) {
        // An explosive bullet explodes on its first trigger of any kind, and the Exploded flag
        // stops it from exploding again before it is despawned.
        if(isExplosive && !Exploded) {
            Exploded = true;
            ActivateExplosion();
            DespawnObject(DestroyTime);
        }
        else if(Col.gameObject.layer == LayerIndex) {
            Col.GetComponent<AIBehaviour>().ReceiveDamage(BulletDamage);
            DespawnObject(DestroyTime);
        }
    }

    //When colliding with something destroy projectile
    void OnCollisionEnter(Collision Col) {
        if(isExplosive && !Exploded) {
            Exploded = true;
            ActivateExplosion();
            DespawnObject(DestroyTime);
        }
        // A collision always despawns the bullet; explosive bullets get the same despawn call a
        // second time.
        DespawnObject(DestroyTime);
    }

    //Despawn object in x seconds
    void DespawnObject(float Timer) {
        // The "Projectiles" pool must exist; despawning instead of destroying lets the bullet be
        // reused.
        PoolManager.Pools["Projectiles"].Despawn(transform, Timer);
    }
    
    //Reset bullet physics when despawned
    void OnDespawned () {
        RB.velocity = Vector3.zero;
        RB.angularVelocity = Vector3.zero;
        Exploded = false;
    }
}
