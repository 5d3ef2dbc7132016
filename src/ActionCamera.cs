using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionCamera : MonoBehaviour {
    
    public Transform Target;
    public GameObject MainCameraObj;
    public GameObject PlayerControls;

    void Update() {
        if(Target) {
            //Always looks at target
            transform.LookAt(Target);
        }
    }

    public void SetTarget(Transform target) {
        Target = target;
        //Disable main Camera and Controls
        MainCameraObj.SetActive(false);
        PlayerControls.SetActive(false);
        //Slow down time
        Time.timeScale = 0.2f;
        //Reset time timeScale
        StartCoroutine(ResetTimer());
    }

    IEnumerator ResetTimer() {
        yield return new WaitForSeconds(0.8f);
        Time.timeScale = 1f;
    }

}
