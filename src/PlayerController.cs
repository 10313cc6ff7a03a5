/*
 * Moves a climbing player up each frame, and while powered casts three short upward rays to break
 * the first Ring, Spike or SideSpike ahead. Physics callbacks change the state. A Ring hit without
 * power bounces the player down for 0.7 s. A Spike or SideSpike hit without power either opens a
 * menu or runs the game-over sequence. Passing Power triggers turns power on. Up, Hit, Power,
 * Break and GameManager.Instance.Counter are the state these methods share, and coroutines and
 * Invoke undo most changes after fixed delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public Rigidbody rbody;
    public Animator Anim;
   
    public CapsuleCollider Capsule;
    /// <summary>
    /// Once set by a spike collision, Update stops moving the player, collisions and PlayerTrigger
    /// entries are skipped, and passing a Power trigger only cleans up.
    /// </summary>
    public bool GameOver ;
    /// <summary>
    /// True while climbing; cleared by Ring and spike collisions and set again by GravityOff 0.7 s
    /// after a Ring bounce.
    /// </summary>
    public bool Up;
    /// <summary>
    /// While true, Update steps twice per frame and breaks obstacles ahead, and Ring, Spike and
    /// SideSpike contacts are ignored in OnCollisionEnter.
    /// </summary>
    public bool Power = false;


    public int F;
    /// <summary>
    /// Static, so every PlayerController shares it; true during the downward bounce after a Ring
    /// collision, and it blocks the upward step while set.
    /// </summary>
    public static  bool Hit;
    /// <summary>
    /// Allows one break per powered stretch: set by the first break, cleared by PowerOff 0.25 s
    /// later.
    /// </summary>
    public bool Break = false;
    public GameObject FracturePref;
    /// <summary>
    /// Read by PlayerControllerScript.OnAnimatorIK to pin hands and feet; raised by a Ring
    /// collision and lowered 0.1 s later by IkOff.
    /// </summary>
    public static bool Ik = false;



    
    public int Rand;

    public GameObject DustEffect;
    public GameObject PowerEffect;
    public GameObject GameoverEffect;
    public AudioSource RingCollide;
    public AudioSource SpikeCollide;
    public AudioSource GameOverSound;
    public Collider[] hitCollider;
    /// <summary>
    /// OnTriggerExit sets this to 1 before each use, so each Power trigger passed is worth one
    /// point.
    /// </summary>
    public int PlayerScore;
    public GameObject ScoreTextPos;
    public GameObject ScoreText;
    public int Upspeed;
    public int DownSpeed;
    /// <summary>
    /// Holds the most recent score popup, which is destroyed when the spike menu opens.
    /// </summary>
    public GameObject Text;
    // Start is called before the first frame update

    private void Start()
    {
        // Gravity stays off because Update moves the transform directly; only a spike death turns
        // it on so the player falls.
        rbody = gameObject.GetComponent<Rigidbody>();
        // The animator sits on the first child, the same child whose local pose Reset and PowerOff
        // zero.
        Anim = gameObject.transform.GetChild(0).GetComponent<Animator>();
        rbody.useGravity =false;
        Up = true;
        Hit = false;
        

    }

    void Update()
    {
        if(!GameOver)
        {
            if (Up)
            {
                if (!Hit)
                {
                    // Lerp from p toward p + up*Upspeed with t = deltaTime moves Upspeed*deltaTime
                    // units; Upspeed 10 at 60 fps gives about 0.17 units a frame. Lerp clamps t to
                    // 1, so a long frame moves at most Upspeed.
                    transform.position = Vector3.Lerp(transform.position, transform.position + transform.up * Upspeed, Time.deltaTime);
                    if (Power == true)
                    {
                        Hit = false;
                        // A second step of the same size, so a powered player climbs at twice the
                        // speed.
                        transform.position = Vector3.Lerp(transform.position, transform.position + transform.up * Upspeed, Time.deltaTime);
                        RaycastHit hit;

                       
                        // The centre ray reaches 4 units along the player's up; the side rays
                        // below start 0.5 units either side in world x and reach 3.9.
                        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.up), out hit, 4f))
                        {
                            Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.up) * hit.distance, Color.red);
                            // Ring and Spike pieces share a parent: every sibling moves to layer
                            // 8, and only the hit piece is swapped for a fracture prefab.
                            if (hit.collider.tag == "Ring" || hit.collider.tag == "Spike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    for (int i = 0; i < hit.transform.parent.childCount; i++)
                                    {
                                        hit.transform.parent.GetChild(i).gameObject.layer = 8;
                                    }
                                    // Unity defers Destroy to the end of the frame, so the
                                    // collider's transform is still readable for the fracture
                                    // spawn that follows.
                                    Destroy(hit.collider.gameObject);
                                    Instantiate(FracturePref, hit.collider.transform.position, hit.collider.transform.rotation);
                                    Instantiate(DustEffect, hit.point, Quaternion.identity);
                                    // Power ends 0.25 s after a break, and the Power trigger count
                                    // starts again from zero.
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;

                                }
                            }
                            else if (hit.collider.tag == "SideSpike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    // A SideSpike is not destroyed and spawns no fracture; only
                                    // the hit object itself moves to layer 8.
                                    hit.collider.gameObject.layer = 8;

                                    Instantiate(DustEffect, hit.point, Quaternion.identity);
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;
                                }
                            }

                        }
                        RaycastHit Left;
                        // Same handling as the centre ray; Break is checked first, so at most one
                        // of the three rays breaks something per powered stretch.
                        if (Physics.Raycast(new Vector3(transform.position.x - 0.5f, transform.position.y, transform.position.z), transform.TransformDirection(Vector3.up), out Left, 3.9f))
                        {
                            Debug.DrawRay(new Vector3(transform.position.x - 0.5f, transform.position.y, transform.position.z), transform.TransformDirection(Vector3.up) * Left.distance, Color.red);
                            if (Left.collider.tag == "Ring" || Left.collider.tag == "Spike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    for (int i = 0; i < Left.transform.parent.childCount; i++)
                                    {
                                        Left.transform.parent.GetChild(i).gameObject.layer = 8;
                                    }
                                    Destroy(Left.collider.gameObject);
                                    Instantiate(FracturePref, Left.collider.transform.position, Left.collider.transform.rotation);
                                    Instantiate(DustEffect, Left.point, Quaternion.identity);
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;

                                }
                            }
                            else if (Left.collider.tag == "SideSpike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    Left.collider.gameObject.layer = 8;

                                    Instantiate(DustEffect, Left.point, Quaternion.identity);
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;
                                }

                            }
                        }
                        RaycastHit Right;
                        if (Physics.Raycast(new Vector3(transform.position.x + 0.5f, transform.position.y, transform.position.z), transform.TransformDirection(Vector3.up), out Right, 3.9f))
                        {
                            Debug.DrawRay(new Vector3(transform.position.x + 0.5f, transform.position.y, transform.position.z), transform.TransformDirection(Vector3.up) * Right.distance, Color.red);
                            if (Right.collider.tag == "Ring" || Right.collider.tag == "Spike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    for (int i = 0; i < Right.transform.parent.childCount; i++)
                                    {
                                        Right.transform.parent.GetChild(i).gameObject.layer = 8;
                                    }
                                    Destroy(Right.collider.gameObject);
                                    Instantiate(FracturePref, Right.collider.transform.position, Right.collider.transform.rotation);
                                    Instantiate(DustEffect, Right.point, Quaternion.identity);
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;

                                }
                            }
                            else if (Right.collider.tag == "SideSpike")
                            {
                                if (!Break)
                                {
                                    RingCollide.Play();

                                    Right.collider.gameObject.layer = 8;

                                    Instantiate(DustEffect, Right.point, Quaternion.identity);
                                    StartCoroutine(PowerOff());
                                    GameManager.Instance.Counter = 0;
                                    Break = true;
                                }
                            }
                        }
                    }
                }

            }
            // The downward bounce runs only between a Ring collision (Up false, Hit true) and
            // GravityOff. A spike clears Up without setting Hit, so its fall comes from gravity
            // instead.
            if (!Up)
            {
                if (Hit)
                {

                    // Same Lerp step as the climb: DownSpeed*deltaTime units along -up.
                    transform.position = Vector3.Lerp(transform.position, transform.position + -transform.up * DownSpeed, Time.deltaTime);
                }
            }

        }
     
    }
    /// <summary>
    /// Lerp with t = 1 returns the target, so this snaps x and z to 0 at the current height and
    /// clears the model child's local offset and rotation.
    /// </summary>
    public void Reset()
    {
        transform.position = Vector3.Lerp(transform.position, new Vector3(0, transform.position.y, 0), 1);
        transform.GetChild(0).localPosition = Vector3.zero;
        transform.GetChild(0).localRotation = Quaternion.identity;
    }
    

    public void OnCollisionEnter(Collision collision)
    {
        if(!GameOver)
        {
            if (collision.gameObject.tag == "Ring")
            {

                // With power on, Ring contacts are ignored here; the rays in Update break them
                // instead.
                if (!Power)
                {
                        // The climb stops and Update moves the player down until GravityOff, 0.7 s
                        // later, restores Up and clears Hit; the IK pose lasts only 0.1 s.
                        Up = false;
                        Ik = true;

                        // Cancels any pending PowerOn or PowerOff, so this branch clears the power
                        // state itself.
                        StopAllCoroutines();
                        Power = false;
                        GameManager.Instance.Counter = 0;
                        Anim.SetBool("Power", false);
                        RingCollide.Play();
                        PowerEffect.SetActive(false);
                        Hit = true;
                        Instantiate(DustEffect, collision.contacts[0].point, Quaternion.identity);
                        Invoke("IkOff", 0.1f);
                        Invoke("GravityOff", 0.7f);

                }
            }
            if (collision.gameObject.tag == "Spike")
            {
                if (!Power)
                {
                    // The count is stored in PlayerPrefs. When it equals the stored RandomCounter,
                    // the game freezes and a menu opens instead of the normal death; with
                    // RandomCounter at 3, the collision that raises the count to 3 opens the menu.
                    GameManager.GameOverCounter++;
                    PlayerPrefs.SetInt("GameOverCount", GameManager.GameOverCounter);
                    if (PlayerPrefs.GetInt("RandomCounter") == PlayerPrefs.GetInt("GameOverCount"))
                    {
                        // A timeScale of 0 stops the deltaTime-based movement and the scaled-time
                        // delays until something restores it.
                        Time.timeScale = 0;
                        GameManager.Instance.ControllerTouchPad.SetActive(false);
                        GameManager.Instance.pausebtn.SetActive(false);
                        Destroy(Text);
                        transform.GetChild(0).gameObject.SetActive(false);
                        GameManager.Instance.GameOverawatchVideoMenu.SetActive(true);
                        GameManager.Instance.MenuOpen.Play();
                    }
                    else
                    {
                        GameManager.Instance.CurrentScore.text = GameManager.Instance.PScore.ToString();
                        GameManager.Instance.HighScoreT.text = GameManager.Instance.HighScore.ToString();
                        SpikeCollide.Play();
                        // Game over: camera follow stops, gravity plus a disabled capsule let the
                        // player drop through the scene, and input and pause are hidden.
                        GameManager.Instance.Cam.GetComponent<CameraController>().enabled = false;
                        Power = false;
                        StartCoroutine(PowerOff());
                        GameManager.Instance.Counter = 0;
                        Up = false;
                        rbody.useGravity = true;
                        GetComponent<CapsuleCollider>().enabled = false;
                        GameOver = true;
                        GameOverSound.Play();
                        GameManager.Instance.BGSound.Stop();

                        GameManager.Instance.ControllerTouchPad.SetActive(false);
                        GameManager.Instance.pausebtn.SetActive(false);
                        Instantiate(GameoverEffect, new Vector3(collision.transform.position.x, collision.transform.position.y, collision.transform.position.z - 4), Quaternion.identity);
                        // The spike that was hit is lowered by 0.35 on its local y.
                        collision.transform.localPosition = new Vector3(collision.transform.localPosition.x, collision.transform.localPosition.y - 0.35f, collision.transform.localPosition.z);
                        Anim.SetTrigger("Fall");
                        GameManager.Instance.Cam.transform.GetChild(0).gameObject.SetActive(true);
                        // Clears pending coroutines and Invokes before Die starts; Die opens the
                        // game-over panel 2 s later.
                        StopAllCoroutines();
                        StartCoroutine(Die());
                        
                        
                    }
                }
            }
            else if (collision.gameObject.tag == "SideSpike")
            {
                if (!Power)
                {
                    // Same flow as Spike, except that the menu branch also plays the GameOverOpen
                    // animation. The death branch leaves power, the spike's position and the
                    // camera child as they are.
                    GameManager.GameOverCounter++;
                    PlayerPrefs.SetInt("GameOverCount", GameManager.GameOverCounter);
                    if (PlayerPrefs.GetInt("RandomCounter") == PlayerPrefs.GetInt("GameOverCount"))
                    {
                        Time.timeScale = 0;
                        GameManager.Instance.ControllerTouchPad.SetActive(false);
                        GameManager.Instance.pausebtn.SetActive(false);
                        Destroy(Text);
                        transform.GetChild(0).gameObject.SetActive(false);
                        GameManager.Instance.GameOverawatchVideoMenu.SetActive(true);
                        GameManager.Instance.GameOverawatchVideoMenu.GetComponent<Animator>().Play("GameOverOpen");
                        GameManager.Instance.MenuOpen.Play();
                    }
                    else
                    {
                        GameManager.Instance.CurrentScore.text = GameManager.Instance.PScore.ToString();
                        GameManager.Instance.HighScoreT.text = GameManager.Instance.HighScore.ToString();
                        SpikeCollide.Play();
                        GameManager.Instance.Cam.GetComponent<CameraController>().enabled = false;
                        Up = false;
                        rbody.useGravity = true;
                        GetComponent<CapsuleCollider>().enabled = false;
                        GameOver = true;
                        GameOverSound.Play();
                        GameManager.Instance.BGSound.Stop();

                        GameManager.Instance.ControllerTouchPad.SetActive(false);
                        GameManager.Instance.pausebtn.SetActive(false);
                        Instantiate(GameoverEffect, new Vector3(collision.transform.position.x, collision.transform.position.y, collision.transform.position.z - 4), Quaternion.identity);
                        Anim.SetTrigger("Fall");
                        StartCoroutine(Die());
                    }
                    
                }
            }
        }
       
    }

    public void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.tag == "Ring")
        {
            // While touching a Ring, position locks are lifted but rotation stays frozen, so
            // physics can push the player.
            rbody.constraints = RigidbodyConstraints.None;
            rbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }
    }
    
    public void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Ring")
        {
            // Leaving a Ring locks x, z and rotation again, then Reset recentres the player on the
            // x = 0, z = 0 column.
            rbody.constraints = RigidbodyConstraints.FreezePositionX |
                RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX |
                RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            Invoke("Reset", 0);
        }

    }
    public void OnTriggerEnter(Collider other)
    {
        if(!GameOver )
        {
            if (!Power)
            {
                // When the player enters a PlayerTrigger, its siblings change layer: Power pickups
                // go to layer 0 and everything else to layer 8.
                if (other.gameObject.tag == "PlayerTrigger")
                {
                    for (int i = 0; i < other.transform.parent.childCount; i++)
                    {
                        if (other.transform.parent.GetChild(i).gameObject.tag == "Power")
                        {
                            other.transform.parent.GetChild(i).gameObject.layer = 0;

                        }
                        else
                        {
                            other.transform.parent.GetChild(i).gameObject.layer = 8;


                        }

                    }


                }
            }
        }
        
    }
    public void OnTriggerExit(Collider other)
    {
        if(other.gameObject.tag == "Power" )
        {
            if (!GameOver)
            {
                // Each Power trigger passed counts once, and from the second onward every pass
                // starts PowerOn. Breaks, Ring bounces and spike deaths set the counter back to
                // zero.
                GameManager.Instance.Counter++;
                Destroy(other.gameObject);

                if (GameManager.Instance.Counter >= 2)
                {

                    StartCoroutine(PowerOn());
                }
            }
            else
            {
                // After game over, passing a pickup still removes it and clears power, but never
                // turns power on.
                Destroy(other.gameObject);
                Power = false;
                Anim.SetBool("Power", false);
                GameManager.Instance.Counter = 0;
                PowerEffect.SetActive(false);
            }
            // Both branches award the point and spawn a "+1" popup.
            PlayerScore = 1;
            // The popup is placed at ScoreTextPos's anchored position and then parented under the
            // gameplay canvas.
            Text = Instantiate(ScoreText, ScoreTextPos.GetComponent<RectTransform>().anchoredPosition, Quaternion.identity);
            Text.transform.SetParent(GameManager.Instance.GamePlayCanvas.transform);
            Text.GetComponent<Text>().text = "+" + PlayerScore.ToString();
            GameManager.Instance.PScore += PlayerScore;
            GameManager.Instance.UpdateScore();

        }
        else if (other.gameObject.tag == "Destroy")
        {
            // A trigger tagged Destroy removes its whole parent object.
            Destroy(other.transform.parent.gameObject);
        }
       
    }
    /// <summary>
    /// Power starts 0.2 s after the second pickup; root motion is turned on for the powered
    /// animation and back off by PowerOff.
    /// </summary>
    IEnumerator PowerOn()
    {
        yield return new WaitForSeconds(0.2f);
        Power = true;

        Anim.SetBool("Power", true);

        Anim.applyRootMotion = true;
        PowerEffect.SetActive(true);



    }
    /// <summary>
    /// Invoked 0.7 s after a Ring bounce to resume the climb.
    /// </summary>
    public void GravityOff()
    {
        Up = true;
        Hit = false;
    }
    public void IkOff()
    {
        Ik = false;
    }
    /// <summary>
    /// Runs 2 s after a spike death that did not open the menu. It freezes the body so the fall
    /// stops, opens the game-over panel and calls HighScoreB.
    /// </summary>
    IEnumerator Die()
    {
        yield return new WaitForSeconds(2);
        Anim.SetTrigger("Die");
        rbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX |
               RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        GameManager.Instance.GameOver.SetActive(true);
        GameManager.Instance.GameOver.GetComponent<Animator>().Play("GameOverOpen");
        GameManager.Instance.MenuOpen.Play();
        GameManager.Instance.HighScoreB();
       

    }
    /// <summary>
    /// Started after each powered break. 0.25 s later it drops power, clears Break so the next
    /// break can happen, and resets the model child's pose.
    /// </summary>
    IEnumerator PowerOff()
    {
        yield return new WaitForSeconds(0.25f);
        PowerEffect.SetActive(false);

        Anim.SetBool("Power", false);
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.GetChild(0).localPosition = Vector3.zero;
        Power = false;
        Break = false;
        Anim.applyRootMotion = false;

    }
}
