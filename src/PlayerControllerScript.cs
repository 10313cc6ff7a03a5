/*
 * Pins the character's hands and feet to four target transforms during Unity's IK pass, but only
 * while PlayerController.Ik is true; PlayerController holds that flag for 0.1 s after a Ring
 * collision without power.
 */
using UnityEngine;

public class PlayerControllerScript : MonoBehaviour
{
    [HideInInspector]
    public Animator anim;
    public Transform LeftHandPos;
    public Transform RightHandPos;
    public Transform LeftLegLbow;
    public Transform RightLegLbow;
    float leftHoldTime = 1f;
    float rightHoldTime = 1f;
     void Start()
    {
       // This must be the Animator on this object, since its IK pass is what calls OnAnimatorIK.
       anim= GetComponent<Animator>();
    }
    /// <summary>
    /// Unity calls this only when the Animator layer has IK Pass enabled; while Ik is false no
    /// goals are set, so the animation plays unchanged.
    /// </summary>
    void OnAnimatorIK()
    {
        if (PlayerController.Ik)
        {
            LeftHandHold();
            RightHandHold();
            LeftLegHold();
            RightLegHold();
        }
    }
    public void LeftHandHold()
    {
        // The hold times are incremented here but never read in this file, so the IK weights stay
        // fixed at 1.
        leftHoldTime += Time.deltaTime;
        // A weight of 1 makes the goal fully override the animated position and rotation; the
        // other three methods do the same for their limb.
        anim.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandPos.position);
        anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
        anim.SetIKRotation(AvatarIKGoal.LeftHand, LeftHandPos.rotation);
        anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);


    }
    public void RightHandHold()
    {
        rightHoldTime += Time.deltaTime;
        anim.SetIKPosition(AvatarIKGoal.RightHand, RightHandPos.position);
        anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
        anim.SetIKRotation(AvatarIKGoal.RightHand, RightHandPos.rotation);
        anim.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
    }
    public void LeftLegHold()
    {
        leftHoldTime += Time.deltaTime;
        anim.SetIKPosition(AvatarIKGoal.LeftFoot, LeftLegLbow.position);
        anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
        anim.SetIKRotation(AvatarIKGoal.LeftFoot, LeftLegLbow.rotation);
        anim.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1f);


    }
    public void RightLegHold()
    {
        rightHoldTime += Time.deltaTime;
        anim.SetIKPosition(AvatarIKGoal.RightFoot, RightLegLbow.position);
        anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
        anim.SetIKRotation(AvatarIKGoal.RightFoot, RightLegLbow.rotation);
        anim.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1f);
    }
}
