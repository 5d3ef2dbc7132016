/*
 * Moves a character forward at MoveSpeed and turns it toward a world direction passed to Move,
 * with both steps scaled by frame time.
 */
using UnityEngine;

public class AIMovement : MonoBehaviour {
    private Transform Self; //Character transform
    private float m_TurnAmount;
    private Vector3 m_GroundNormal = Vector3.up;
    public float Multiplier = 100f;
    [HideInInspector]public float MoveSpeed;
    private float TurnSpeed;

    void Start() {
        Self = GetComponent<Transform>();
        TurnSpeed = Random.Range(5, 9);
    }

    public void Move(Vector3 Rotation, bool CanMove) {
        if(CanMove) {
            if (Rotation.magnitude > 1f) {
                Rotation.Normalize();
            }
            
            Rotation = transform.InverseTransformDirection(Rotation);
            Rotation = Vector3.ProjectOnPlane(Rotation, m_GroundNormal);
            
            // Atan2 gives the signed turn in radians from local forward; for example local
            // direction (1,0,1) gives about 0.785, so the character turns right at about 785
            // degrees per second.
            m_TurnAmount = Mathf.Atan2(Rotation.x, Rotation.z);
            //Move on selected velocity
            Self.Translate(Vector3.forward * Time.deltaTime * MoveSpeed);
            //Rotate to target
            Self.Rotate(0, (m_TurnAmount * 1000f) * Time.deltaTime, 0);
        }
    }
}
