using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class CameraMovement : MonoBehaviour {
    private float MoveX; //Horizonal Move
    private float MoveY; //Vertical Move
    private float LookX; //Horizontal rotation
    private float LookY; //Vertical rotation
    private float tempMoveX; //Temporal Move variable for lerping
    private float tempMoveY; //Temporal Move variable for lerping
    private float tempLookX; //Temporal Move variable for lerping
    private float tempLookY; //Temporal Move variable for lerping
    public float xMinLimit; //Montain Min distance
    public float xMaxLimit; //Montain Max distance
    public float yMinLimit; //Level min height
    public float yMaxLimit; //Level max height
    public float zMinLimit; //Forest Min distance
    public float zMaxLimit; //Forest Max distance
    public float MoveSpeed = 1f; //Move speed for camera basic navigation
    public float RotateSpeed = 1f; //Rotate speed for camera look at potition
    public float SmoothDamp = 3f; //Variable to lerp values
    private Transform Self; //Camera Position

    void Start() {
        Self = GetComponent<Transform>(); //Camera transform
    }

    void Update() {
        // The forward input ends up as the local z move and the sideways input as the local x move
        // in MoveCamera.
        tempMoveX = CrossPlatformInputManager.GetAxis("Vertical") * MoveSpeed; //W-S
        tempMoveY = CrossPlatformInputManager.GetAxis("Horizontal") * MoveSpeed; //D-A
        tempLookX = CrossPlatformInputManager.GetAxis("Mouse X") * RotateSpeed; //Mouse X-axis
        tempLookY = CrossPlatformInputManager.GetAxis("Mouse Y") * RotateSpeed; //Mouse Y-axis
        // This lerp eases the camera toward the input, so it keeps gliding for a short time after
        // a key is released.
        MoveX = Mathf.Lerp(MoveX, tempMoveX, SmoothDamp * Time.deltaTime);
        MoveY = Mathf.Lerp(MoveY, tempMoveY, SmoothDamp * Time.deltaTime); 
        LookX = Mathf.Lerp(LookX, tempLookX, SmoothDamp * Time.deltaTime);        
        LookY = Mathf.Lerp(LookY, tempLookY, SmoothDamp * Time.deltaTime);
        MoveCamera(MoveX, MoveY); //Move camera
        RotateCamera(LookX, LookY); //Rotate camera
    }
    
    //Make the movement effect
    void MoveCamera(float x, float y) {
        Self.Translate (y * Time.deltaTime, 0, x * Time.deltaTime, Space.Self);
        // The position is clamped after moving, which keeps the camera inside the box set by the
        // limits.
        Self.position = new Vector3(Mathf.Clamp(Self.position.x, xMinLimit, xMaxLimit),
                                    Mathf.Clamp(Self.position.y, yMinLimit, yMaxLimit),
                                    Mathf.Clamp(Self.position.z, zMinLimit, zMaxLimit));
    }

    //Make the rotation effect
    void RotateCamera(float x, float y) {
        // Yaw turns around the world up axis and pitch around the local axis, so the camera does
        // not roll.
        Self.Rotate(0, x * Time.deltaTime, 0, Space.World); //Horizontal feeling with slerp effect
        Self.Rotate(-y * Time.deltaTime, 0, 0, Space.Self); //Vertical feeling with slerp effect
    }
}
