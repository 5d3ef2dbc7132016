using UnityEngine;
using PathologicalGames;

public class ProjectileWeapon : MonoBehaviour {
    
    public float WeaponDamage;
    public float BulletForce;
    public string CollisionMask; //Target to affect
    public int LayerIndex;
    public Transform WeaponOrigin; //Origin of the projectile
    public GameObject bulletPrefab; //Spawned object
    private ProjectileBullet TempBullet; //Temporal reference to init values

    //Fire a projectile from initial position and set initial values
    private void FireWeapon() {
        var proj = PoolManager.Pools["Projectiles"].Spawn(bulletPrefab, WeaponOrigin.position, WeaponOrigin.rotation);
        TempBullet = proj.gameObject.GetComponent<ProjectileBullet>();
        
        TempBullet.BulletDamage = WeaponDamage;
        TempBullet.CollisionMask = CollisionMask;

        // Non-explosive bullets compare against a plain layer number, while explosive ones need
        // the mask for OverlapSphere.
        if(!TempBullet.isExplosive) {
            //Set hit tag - Only for bullets
            if(CollisionMask == "TeamA") {
                // The names are turned back into layers 8 and 9, matching the layers set in
                // AIBehaviour.InitialAttributes.
                TempBullet.LayerIndex = 8;
            }
            else if(CollisionMask == "TeamB") {
                TempBullet.LayerIndex = 9;
            }
        }
        else {
            //For explosions team layer is unknown
            TempBullet.LayerIndex = LayerIndex;
        }

        // The force is applied along the spawn rotation, which TargetOffset in AIWeapon sets.
        proj.GetComponent<Rigidbody>().AddForce(proj.transform.forward * BulletForce);
        TempBullet = null;
    }
    
    public void WeaponAttack() {
        FireWeapon();
    }
}
