using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (CharacterMotor))]
[AddComponentMenu ("Character/FPS Input Controller")]

public class FPSInputController : MonoBehaviour{
	private CharacterMotor motor;
    // Store jump state internally
    private bool bJump;
    [HideInInspector]
    public PLAYER_DIRECTION moveState = PLAYER_DIRECTION.BOTH;

    public Vector3 directionVector = new Vector3(0, 0, 0);
    public Vector3 touchVector = new Vector3(0, 0, 0);

    public virtual void Awake()
    {
        bJump = true;
        motor = GetComponent<CharacterMotor>();
    }
    public virtual void OnGUI()
    {
    }
    /// <summary>
    /// Toggles the jump input; bJump starts true in Awake, so the first call jumps and the next
    /// releases.
    /// </summary>
    public virtual void Jump()
    {
        motor.inputJump = bJump;
        bJump = !bJump;
    }

    // Update is called once per frame
    public virtual void Update()
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // IOS CONTROLS !
            for (int i = 0, len = Input.touches.Length; i < len; i++)
            {
                // A touch that starts on the left half of the screen moves left, otherwise right.
                // Screen.width / 2 is integer division, so 750 gives 375.
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    if (Input.touches[i].position.x < Screen.width / 2)
                    {
                        touchVector = new Vector3(-1, 0, 0);
                        transform.forward = Vector3.Normalize(new Vector3(-1, 0, 0));
                    }
                    else
                    {
                        touchVector = new Vector3(1, 0, 0);
                        transform.forward = Vector3.Normalize(new Vector3(1, 0, 0));
                    }
                }
                else if (Input.touches[i].phase == TouchPhase.Ended)
                {
                    touchVector = new Vector3(0, 0, 0);
                    motor.inputMoveDirection = new Vector3(0, 0, 0);
                    motor.inputJump = false;
                }
            }

            directionVector = touchVector;
            // moveState can lock out one direction: LEFT keeps only x <= 0 and RIGHT keeps only x
            // >= 0.
            if(moveState == PLAYER_DIRECTION.LEFT && directionVector.x > 0)
                directionVector.x = 0;
            if (moveState == PLAYER_DIRECTION.RIGHT && directionVector.x < 0)
                directionVector.x = 0;

            motor.inputMoveDirection = directionVector;

        } // PC CONTROL
        else
        {
            directionVector = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
            if (directionVector != Vector3.zero)
            {
                // Get the length of the directon vector and then normalize it
                // Dividing by the length is cheaper than normalizing when we already have the length anyway
                var directionLength = directionVector.magnitude;
                // Input is x only, so this gives a unit vector of -1 or 1. Squaring the clamped
                // length gives an axis value of 0.5 a speed of 0.25.
                directionVector  = directionVector / directionLength;

                // Make sure the length is no bigger than 1
                directionLength = Mathf.Min(1, directionLength);

                // Make the input vector more sensitive towards the extremes and less sensitive in the middle
                // This makes it easier to control slow speeds when using analog sticks
                directionLength = directionLength * directionLength;

                // Multiply the normalized direction vector by the modified length
                directionVector  = directionVector * directionLength;

                if (moveState == PLAYER_DIRECTION.LEFT && directionVector.x > 0)
                    directionVector.x = 0;
                if (moveState == PLAYER_DIRECTION.RIGHT && directionVector.x < 0)
                    directionVector.x = 0;

               var horizontal = Input.GetAxisRaw("Horizontal");

                // The raw axis makes facing change only while a key is held. Facing also uses the
                // vertical axis, but movement uses only horizontal.
                if(horizontal != 0)
               transform.forward = Vector3.Normalize(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) );

            }
            motor.inputMoveDirection = directionVector;
            motor.inputJump = Input.GetButton("Jump");
        }
    }
}
