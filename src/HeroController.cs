/*
 * Moves the hero along a three-lane track with a CharacterController. On each enabled frame it
 * reads touch swipes and W/A/S/D keys, then Run applies forward speed and gravity, and CheckRoll
 * ends rolls once their time is up. Lane changes tween x to GameAttribute.lanePos and remember the
 * previous lane, so Impact can bounce back to it. Speed changes through DOTween tweens or is set
 * directly, and Hero drives animation through SetAnimator and PlayAnimation. Init must run first
 * because it caches the transform and controller.
 */
using UnityEngine;
using DG.Tweening;

public class HeroController : MonoBehaviour
{
    
    /// <summary>
    /// The values 0, 1 and 2 index GameAttribute.lanePos, and TurnLeft and TurnRight step the enum
    /// by one.
    /// </summary>
    public enum Lane
    {
        Left,
        Middle,
        Right
    }

    //基础数据
    
    

    private bool isEnable;
    private bool isInputEnable = true;

    private Transform self;
    private CharacterController characterController;
    private Animator animator;
    private Vector3 currentPos;
    private bool activeInput;


    public bool isRoll;
    public bool isFly;

    private bool canDoubleJump;
    /// <summary>
    /// This counts jumps since the last landing; Run resets it to 0.
    /// </summary>
    private byte jumpCount;

    private int defaultSpeed = 15;
    private int runSpeed = 15;
    private float rollTime = 0.9f;
    private float gravity = 30;
    private float jumpValue = 10;

    public bool isGrounded { get { return characterController.isGrounded; } }
    

    void Update()
    {
        if (isEnable)
        {
            // With input disabled the hero still runs and finishes rolls.
            if (isInputEnable)
            {
                TouchInput();
                KeyInput();
            }

            Run();
            CheckRoll();
        }
    }


    public void Init()
    {
        self = transform;
        characterController = self.GetComponent<CharacterController>();

        curLane = preLane = Lane.Middle;
        self.position = new Vector3(0, 0.2f, 0);

        SetSpeed(defaultSpeed);
    }

    public void SetAnimator(Animator ani)
    {
        animator = ani;
    }

    //dead

    public void PlayDie()
    {
        animator.Play("die");

        // The hero slides 3 units back and down to y 0 over 0.3 s, checking behind on every tween
        // update.
        self.DOMoveZ(-3, 0.3f).SetRelative();
        self.DOMoveY(0, 0.3f).OnUpdate(CheckBehind);

        
    }

    void CheckBehind()
    {
        // A ray runs 50 units backward from 1 up and 1 behind. A Unit found on the hit object's
        // parent, or else on the hit object itself, is hidden, and a message opens if that object
        // is named box.
        Vector3 dir = self.TransformDirection(Vector3.back);
        Vector3 or = self.position + new Vector3(0, 1, -1);

        RaycastHit hit;

        if (Physics.Raycast(or, dir, out hit, 50.0f))
        {
            if (hit.transform.parent != null && hit.transform.parent.GetComponent<Unit>())
            {
                hit.transform.parent.gameObject.SetActive(false);

                if (hit.transform.parent.name.Equals("box"))
                {
                    ViewMsg.Open("撞到地板了 Unit", "提示");
                }
            }
            else if (hit.transform.GetComponent<Unit>())
            {
                hit.transform.gameObject.SetActive(false);

                if (hit.transform.name.Equals("box"))
                {
                    ViewMsg.Open("撞到地板了 Unit", "提示");
                }
            }
        }
    }


    public void PlayAnimation(string name)
    {
        animator.Play(name);
    }

    public void SetEnable(bool value)
    {
        isEnable = value;
    }

    //input
    public void SetInputEnable(bool value)
    {
        isInputEnable = value;
        
    }

    void KeyInput()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            TurnLeft();
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            TurnRight();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            Jump();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            Roll();
        }
    }

    void TouchInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            currentPos = Input.mousePosition;
            activeInput = true;
        }

        if (Input.GetMouseButton(0))
        {
            if (!activeInput)
                return;

            Vector3 delta = Input.mousePosition - currentPos;
            float distace = Vector3.Magnitude(delta);

            // A drag counts as a swipe once it is more than 20 pixels from the press point.
            // Clearing activeInput limits each press to one action.
            if (distace > 20)
            {
                float sign = Mathf.Sign(delta.x);
                // This turns the swipe into a clockwise angle from up: leftward swipes give 360
                // minus Vector3.Angle. Example: up-left at 60° gives 300 (turn left), and up-right
                // at 60° stays 60 (turn right). An angle of exactly 45, 135, 225 or 315 matches no
                // range and only logs a warning.
                float angle = 180 - (180 - Vector3.Angle(delta, Vector3.up)) * sign;

                if (angle > 315 || angle < 45)
                {
                    Jump();
                    activeInput = false;
                }
                else if (angle > 45 && angle < 135)
                {
                    TurnRight();
                    activeInput = false;
                }
                else if (angle > 135 && angle < 225)
                {
                    Roll();
                    activeInput = false;
                }
                else if (angle > 225 && angle < 315)
                {
                    TurnLeft();
                    activeInput = false;
                }
                else
                {
                    Debug.LogWarning("pos err");
                }

            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            activeInput = false;

            Vector3 or = Input.mousePosition;
            // A tap fires the mana skill: the release must be within 10 pixels of the press and
            // more than 100 pixels from every screen edge.
            if (or.x>100 && or.x < Screen.width-100 && or.y > 100 && or.y < Screen.height-100&& Vector3.Distance(currentPos, Input.mousePosition) < 10)
            {
                HeroAgent.curHero.ActiveShoot();
            }
        }
    }

    private Lane curLane;
    private Lane preLane;
    
    private System.Action callBack;

    private Vector3 moveDir;
    private CollisionFlags flags;

    //Roll
    private float curRollTime;

    void Run()
    {
        // z is cleared and runSpeed is added again along the facing direction each frame. y
        // carries over, so jump velocity falls by gravity (30 per second) while airborne.
        moveDir.z = 0;

        moveDir += self.TransformDirection(Vector3.forward * runSpeed);

        if (!characterController.isGrounded)
        {
            moveDir.y -= gravity * Time.deltaTime;
        }

        // If the hero sinks below the ground plane, it is put back at y 0.1.
        if (self.position.y<0)
        {
            Debug.LogWarning("under plane:");
            self.position = new Vector3(self.position.x, 0.1f, self.position.z);
        }

        flags = characterController.Move(moveDir * Time.deltaTime);

        // Landing after a jump restores the run animation and clears the jump count and vertical
        // velocity.
        if (isFly && characterController.isGrounded)
        {
            isFly = false;
            animator.Play("run");
            jumpCount = 0;
            moveDir.y = 0;

            SoundManage.PlaySound("hero_down");
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
    }



    public void Jump()
    {
        // An air jump needs the SetCanDoubleJump flag, an airborne state and fewer than 2 jumps so
        // far. It uses up the flag and invokes callBack, which Juccumy uses to start a cooldown
        // that sets the flag again.
        if (canDoubleJump)
        {
            if (isFly && jumpCount < 2)
            {
                canDoubleJump = false;
                moveDir.y = 0;
                moveDir.y += jumpValue;

                animator.Play("jump");
                SoundManage.PlaySound("hero_jump");

                jumpCount++;
                if (callBack != null)
                {
                    callBack();
                }
            }
        }



        // A ground jump sets vertical speed to jumpValue (10); with gravity 30 the rise lasts
        // about a third of a second.
        if (characterController.isGrounded)
        {
            moveDir.y = 0;
            moveDir.y += jumpValue;

            jumpCount++;

            RollCancel();

            isFly = true;

            animator.Play("jump");
            SoundManage.PlaySound("hero_jump");
        }
    }

    void RollCancel()
    {
        isRoll = false;
        curRollTime = 0;

        // The full capsule is height 1 centred at 0.5, so its base stays at the feet.
        characterController.center = new Vector3(0f, 0.5f, 0f);
        characterController.height = 1.0f;
    }

    void CheckRoll()
    {
        if (isRoll)
        {
            curRollTime += Time.deltaTime;
            if (curRollTime > rollTime)
            {
                RollCancel();
            }
        }
    }

    public void Roll()
    {
        // Halving the height while centring at 0.25 keeps the base at the feet. CheckRoll restores
        // the capsule after rollTime (0.9 s).
        characterController.height = 0.5f;
        characterController.center = new Vector3(0f, 0.25f, 0f);
        animator.Play("roll");

        isRoll = true;

    }

    public void TurnLeft()
    {
        if (curLane == Lane.Left)
        {
            return;
        }

        // A running bounce tween is killed so it cannot pull x back while the new lane move plays.
        if (impactTweener != null && impactTweener.IsPlaying())
        {
            impactTweener.Kill();
        }

        RollCancel();

        // preLane records the lane being left, which Impact bounces back to.
        preLane = curLane;
        curLane--;

        self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);
        animator.Play("left");

        SoundManage.PlaySound("hero_slide");
    }

    public void TurnRight()
    {
        if (curLane == Lane.Right)
        {
            return;
        }

        if (impactTweener != null && impactTweener.IsPlaying())
        {
            impactTweener.Kill();
        }

        RollCancel();

        preLane = curLane;
        curLane++;
        self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);
        animator.Play("right");

        SoundManage.PlaySound("hero_slide");
    }

    Tweener impactTweener;
    public void Impact(float offest)
    {

        // Hits are ignored while a bounce is still moving. Otherwise the current and previous
        // lanes swap. Example: after moving Middle to Right, a hit sends the hero back to Middle,
        // with preLane now Right.
        if (impactTweener!=null&&impactTweener.IsPlaying())
        {
            return;
        }

        Lane tempLane = curLane;

        curLane = preLane;
        preLane = tempLane;

        impactTweener = self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);

        // The sign of hero x minus obstacle x picks the rebound animation.
        if (offest > 0)
        {
            animator.Play("leftRebound");
        }
        else
        {
            animator.Play("rightRebound");
        }
    }

    

    public void SetCanDoubleJump()
    {
        canDoubleJump = true;
    }

    public void SetCallBack(System.Action func)
    {
        callBack = func;
    }

    public void SpeedUp()
    {
        // runSpeed is an int, so the tween moves it toward 30 in whole steps over 0.5 s.
        DOTween.To(() => runSpeed, (x) => runSpeed = x, 30, 0.5f);
    }

    public void SpeedReset()
    {
        DOTween.To(() => runSpeed, (x) => runSpeed = x, defaultSpeed, 0.5f);
    }

    public void SpeedAdd()
    {
        runSpeed++;
        // Each call adds 1 up to a cap of 20, e.g. 19 → 20 → 20. A call while a SpeedUp holds the
        // speed at 30 drops it to 20.
        runSpeed = Mathf.Min(20, runSpeed);
    }

    public void SpeedSlowDown()
    {
        // Speed eases to 0 over 5 s; SpeedReset or SetSpeed raise it again.
        DOTween.To(() => runSpeed, (x) => runSpeed = x, 0, 5f);
    }

    public void SetSpeed(int value)
    {
        runSpeed = value;
    }
}
