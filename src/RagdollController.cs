/*
 * Switches a character from animation to physics. Awake makes every child rigidbody kinematic,
 * with colliders and collisions off. Ragdoll stops the animator and the root body's collisions,
 * hands the bones to physics and pushes this object's rigidbody along blastDirection.
 */
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    private Rigidbody[] bones;

    public static RagdollController instance;

    public float blastForce = 100;
    public Vector3 blastDirection = new Vector3(0, 1.0f, 0.5f);

    public bool test;

    private Animator animator;

    void Awake()
    {
        instance = this;
        animator = GetComponent<Animator>();

        // Cache the bones so you don't need to access GetComponentsInChildren() repeatedly.
        bones = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody bone in bones) {
            bone.GetComponent<Collider>().enabled = false;

            bone.interpolation = RigidbodyInterpolation.Interpolate;
            // Kinematic bones follow the animator instead of the simulation.
            bone.isKinematic = true;
            bone.useGravity = false;
            bone.detectCollisions = false;
        }
    }

    public void Ragdoll()
    {
        animator.enabled = false;

        // The root's own collider and body are shut off and frozen so they do not fight the bones.
        transform.root.GetComponent<Collider>().enabled = false;
        transform.root.GetComponent<Rigidbody>().detectCollisions = false;
        transform.root.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        transform.root.GetComponent<FlatPlayerController>().enabled = false;

        foreach (Rigidbody bone in bones) {
            bone.GetComponent<Collider>().enabled = true;

            bone.isKinematic = false;
            bone.useGravity = true;
            bone.detectCollisions = true;
            bone.WakeUp();
        }

        // GetComponentsInChildren includes this object, so its rigidbody was also handed to
        // physics above.
        GetComponent<Rigidbody>().AddForce(blastDirection * blastForce);
    }

    void Update()
    {
        // test is an inspector toggle that triggers one ragdoll and then resets itself.
        if (test) {
            Ragdoll();
            test = false;
        }

    }

}
