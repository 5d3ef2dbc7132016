using PathologicalGames; //For object pooling management
using UnityEngine;

public class AIWeapon : MonoBehaviour {
    //Type of weapon
    public enum Weapons {MELEE, PROJECTILE};
    
    //Weapon Types
    public Weapons Weapon;
    //Where weapon will be shot or melee will spawn
    public Transform WeaponOrigin;
    //The layer mask to know which target is allowed to attack
    public string TargetMask;
    
    //Script references for weapon shooting
    private MeleeWeapon meleeWeapon;
    private ProjectileWeapon projectileWeapon;
    
    //Weapon information
    [Header("Weapon Properties")]
    public float WeaponDamage = 5f;
    public float AttackDelay = 1f; //Delay between shots

    //Additional AIs reference
    private AIBehaviour AI;

    [Header("Melee Properties")]
    public float SphereRadius = 1f; //Radius for weapon attack
    
    [Header("Projectile Properties")]
    public GameObject BulletPrefab; //Object that is shooted
    public float Force = 10f; //Velocity projectile
    public float OriginOffset; //Weapon origin offset
    
    //Load weapons and set some initial values
    public void InitializeWeapon() {
        AI = GetComponent<AIBehaviour>();
        
        switch(Weapon) {
            //Melee weapon is a sphere attack in front of the AIBehaviour
            case Weapons.MELEE:
                meleeWeapon = GetComponentInChildren<MeleeWeapon>();
                meleeWeapon.WeaponDamage = WeaponDamage;
                meleeWeapon.SphereRadius = SphereRadius;
                meleeWeapon.CollisionMask = TargetMask;
                // This builds a bitmask from the layer index, for example layer 9 becomes 1 << 9 =
                // 512, which OverlapSphere expects.
                meleeWeapon.LayerIndex = (1 << LayerMask.NameToLayer(TargetMask));
                meleeWeapon.WeaponOrigin = WeaponOrigin;
            break;
            //Projectile are instanced projectiles that are focused on the current AIBehaviour target
            case Weapons.PROJECTILE:
                projectileWeapon = GetComponentInChildren<ProjectileWeapon>();
                projectileWeapon.WeaponDamage = WeaponDamage;
                // CollisionMask must be a real layer name; an unknown name gives NameToLayer -1
                // and breaks the shift.
                projectileWeapon.CollisionMask = TargetMask;
                projectileWeapon.LayerIndex = (1 << LayerMask.NameToLayer(TargetMask));
                projectileWeapon.WeaponOrigin = WeaponOrigin;
                projectileWeapon.bulletPrefab = BulletPrefab;
                projectileWeapon.BulletForce = Force;
            break;
        }
    }
    
    //Choose type of weapon to be used
    public void FireWeapon() {
        switch(Weapon) {
            case Weapons.MELEE:
                meleeWeapon.WeaponAttack();
            break;
            case Weapons.PROJECTILE:
                projectileWeapon.WeaponAttack();
                // The aim is adjusted after the shot, so the new offset applies to the next
                // projectile.
                TargetOffset();
            break;
        }
    }
    //Offset to focus slightly near the target
    void TargetOffset() {
        var direction = (AI.TargetAI_T.position - WeaponOrigin.position);
        // The vertical lift grows with AI.distanceToTarget, which is squared: with an offset of 1
        // and a squared distance of 150, the aim rises by 10.
        Quaternion rot = Quaternion.LookRotation(direction + new Vector3(0, OriginOffset * (AI.distanceToTarget / 15), 0));
        // With a factor of 250 the slerp parameter is usually above 1, so the origin snaps to the
        // new aim.
        WeaponOrigin.rotation = Quaternion.Slerp(WeaponOrigin.rotation, rot, Time.deltaTime * 250);
    }
}
