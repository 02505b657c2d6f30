/*
 * Moves a networked third-person character. Each frame, only the owner reads input, works out
 * gravity and a camera-relative facing, and rotates itself locally. Vertical and horizontal
 * movement go to the server as RPCs carrying the owner's frame time, and the server applies them
 * to the CharacterController. The owner also raises its own free-look camera's priority.
 */
using Unity.Netcode;
using UnityEngine;
using Cinemachine;


/// <summary>
/// Ensures that GetComponent in Start finds a CharacterController.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerScript : NetworkBehaviour
{
    [SerializeField]private CinemachineFreeLook myCamera;
    private Transform cam;


    private float speed;
    private float horizontal;
    private float vertical;
    public float gravity = -15f;
    public float verticalVelocity;
    private float characterSpeed = 6f;
    private float turnSmoothness = .1f;
    private float walkValue;
    private float walkBlend;

    private bool isGrounded;
    private CharacterController player;



    private float camY;
    private float targetangle;
    private float turnSmoothVelocity;
    private Vector3 moveDir;
    /// <summary>
    /// Last non-zero input direction, so the character keeps its heading after the keys are
    /// released.
    /// </summary>
    private Vector3 directionNotPressed;

    private void OnEnable()
    {
        // The main camera's yaw makes input camera-relative: "forward" means away from the camera.
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Transform>();
    }
    private void Start() 
    {
        if(IsOwner)
        {
            // Cinemachine follows the highest-priority camera, so each player views through its
            // own rig.
            myCamera.Priority = 100;
        }
        player = GetComponent<CharacterController>();
    }
    
    private void Update()
    {
        if(!IsOwner)
        {
            return;
        }

        JumpAndGravity();
        GroundCheck();
        Move();
    }

    private void RotateDirection(Vector3 direction, float camY)
    {
        // Input yaw plus camera yaw. For example, input (1,0,0) gives Atan2(1,0)=90°, and with
        // camY 30 the target is 120°.
        targetangle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + camY;          
        // Turns along the shorter arc and reaches the target in roughly turnSmoothness seconds.
        // moveDir then follows the smoothed angle, not the target.
        float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetangle,ref turnSmoothVelocity, turnSmoothness);
        transform.rotation = Quaternion.Euler(0f,angle,0f);  
        moveDir = Quaternion.Euler(0f,angle,0f) * Vector3.forward;   
    }

    private void JumpAndGravity()
    {
        if (isGrounded && verticalVelocity < 0)
        {
            // A small steady downward pull keeps the controller pressed to the ground instead of
            // letting the speed build up while standing.
            verticalVelocity = -2f;
        }

        // With gravity -15, one second of falling from -2 reaches about -17 units per second.
        verticalVelocity += gravity * Time.deltaTime;

        JumpAndGravityServerRPC(verticalVelocity, Time.deltaTime);
    }

    [ServerRpc]
    void JumpAndGravityServerRPC(float verticalVelocity, float deltaTime)
    {
        // The owner's frame time scales the move, whatever the server's frame rate.
        player.Move(new Vector3(0f,verticalVelocity , 0f) * deltaTime);
    }

    private void GroundCheck()
    {
        isGrounded = player.isGrounded;
    }

    private void Move()
    {
        // Input is read only on the ground, so in the air the last input keeps steering.
        if(isGrounded)
        {
            horizontal = Input.GetAxisRaw("Horizontal");
            vertical = Input.GetAxisRaw("Vertical");
        }
    
        
        // Normalizing keeps diagonals from being faster: (1,1) becomes about (0.71,0,0.71).
        Vector3 direction = new Vector3(horizontal, 0f, vertical).normalized;

        if(direction.magnitude > .1f)
        {  
            walkValue = 1f;
            camY = cam.eulerAngles.y;
            RotateDirection(direction, camY);
            speed =  characterSpeed;  
            directionNotPressed = new Vector3(horizontal, 0f , vertical).normalized;
            
            moveServerRPC(moveDir, Time.deltaTime);
            
        }
        else
        {
            walkValue = 0f;
            // Idle frames keep aiming at the last pressed direction using the last camera yaw, so
            // turning the camera alone does not rotate the character.
            RotateDirection(directionNotPressed, camY);
            speed=0;
        }   
        if(walkBlend!=walkValue)
        {
            // Eases toward 0 or 1 at a rate of 10 per second, then snaps within 0.01 so the
            // inequality check can stop.
            walkBlend= Mathf.Lerp(walkBlend, walkValue , Time.deltaTime *10);
            if(walkBlend < 0.01f)
            {
                walkBlend = 0;
            }
            if(walkBlend>0.99f)
            {
                walkBlend = 1f;
            }
        }
       
    }

    [ServerRpc]
    void moveServerRPC(Vector3 moveDir, float deltaTime)
    {
        // At characterSpeed 6 and a 0.016 s frame, each call moves about 0.1 units.
        player.Move(moveDir.normalized * characterSpeed * deltaTime);
    }

    

    public override void OnNetworkSpawn()
    {
        if(IsServer)
        {
            transform.position = new Vector3(100,10,100);
        }
    }

}
