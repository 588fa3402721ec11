/*
 * Each physics step, pulls a Rigidbody2D toward a target z rotation like a damped angular spring.
 * The angle error and the angular velocity give a clamped torque, which becomes a force
 * perpendicular to the line from the center of mass to a local fulcrum.
 */
using UnityEngine;


[RequireComponent (typeof (Rigidbody2D))]
public class AxialSpring2D : MonoBehaviour
{
    [Tooltip("How hard this spring will try to bring back the object to its rest angluar position")]
    public float stiffness = 1.0E3f;
    [Tooltip("Linear dampening")]
    public float dampening = 3f;
    [Tooltip("Target angle of the spring")]
    public float targetRestAngle = 0;
    [Tooltip("Linear dampening")]
    public float max_torque = float.PositiveInfinity;
    [Tooltip("How hard this spring will try to bring back the object to its rest angluar position")]
    public Vector2 localFulcrum = Vector2.zero;

    Rigidbody2D rb;

    // Start is called before the first frame update
    protected void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        Vector2 global_pos = rb.worldCenterOfMass;
        Vector2 global_fulcrum = transform.TransformPoint(localFulcrum);
        
        Vector2 r = global_fulcrum - global_pos;
        float d = r.magnitude;
        // Without a lever arm no force can turn the body.
        if (d == 0)
        {
            return;
        }
        Vector2 force_dir = Vector3.Cross(r.normalized, Vector3.forward);
        float diff = targetRestAngle - transform.localEulerAngles.z;
        // Wraps the error into [-180, 180): target 0 at angle 350 gives -350, then 190 % 360 =
        // 190, minus 180 = 10.
        diff = ((diff + 540) % 360) - 180;

        float torque = (Mathf.Deg2Rad) * diff;

        // Dividing by the lever length d makes force times d equal the clamped torque.
        Vector2 force = Mathf.Clamp(stiffness * torque - dampening * rb.angularVelocity, -max_torque, max_torque) / d * force_dir;
        rb.AddForce(force);

    }

}
