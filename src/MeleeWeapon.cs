using UnityEngine;

public class MeleeWeapon : MonoBehaviour {
    
    //Weapon damage
    [Header("Weapon Properties")]
    [HideInInspector]public float WeaponDamage;
    //Attack radius
    [HideInInspector]public float SphereRadius;
    //Target to attack
    [HideInInspector]public string CollisionMask;
    [HideInInspector]public int LayerIndex;
    [HideInInspector]public Transform WeaponOrigin;
    
    //Audio references
    private AudioSource Audio;
    public AudioClip MeleeFire;

    //Attackers references
    private Collider[] Cols;

    void Start() {
        Audio = GetComponent<AudioSource>();
    }
    
    //If target is inside sphere, atack!
    private void FireWeapon() {
        //Play melee weapon sound effect
        Audio.PlayOneShot(MeleeFire);

        //Once using sphere attack, DAMAGE!
        Cols = Physics.OverlapSphere(WeaponOrigin.position, SphereRadius, LayerIndex);
        if(Cols.Length > 0) {
            for(int i = 0; i < Cols.Length; i++) {
                // Every enemy inside the sphere is hit, not only the current target.
                if(Cols[i].GetComponent<AIBehaviour>()) {
                    Cols[i].GetComponent<AIBehaviour>().ReceiveDamage(WeaponDamage);
                }
            }
        }
    }
    
    //Weapon attack initializator
    public void WeaponAttack() {
        Cols = null;
        FireWeapon();
    }
}
