// Stand-in for the touch-pad asset: a swipe turns axisX.directTransform about its up axis by the
// swipe times axisX.speed degrees, only while the pad's object is active in the hierarchy.
using UnityEngine;

public class ETCTouchPad : Component
{
    public class Axis
    {
        public float speed;
        public Transform directTransform;
    }

    public Axis axisX = new Axis();

    public void Swipe(float dx)
    {
        if (!gameObject.activeInHierarchy || axisX.directTransform == null) return;
        axisX.directTransform.localRotation = axisX.directTransform.localRotation * Quaternion.Euler(0, dx * axisX.speed, 0);
    }
}
