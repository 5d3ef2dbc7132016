/*
 * Gives each direct child named Body the given material, then plays the named animator state
 * unless it is empty.
 */
using UnityEngine;

public class AIDeath : MonoBehaviour {
    private Animator Anim;
    
    //Main Dead Method
    //Only visual indicator when AI is dead
    public void Dead(string AnimState, Material ObjMaterial) {
        // Iterating a Transform visits direct children only, not deeper descendants.
        foreach(Transform C in transform) {
            if(C.gameObject.name.Equals("Body")) {
                C.gameObject.GetComponent<SkinnedMeshRenderer>().material = ObjMaterial;
            }
        }
        Anim = GetComponent<Animator>();
        if(AnimState != string.Empty) {
            Anim.Play(AnimState);
        }
    }
}
