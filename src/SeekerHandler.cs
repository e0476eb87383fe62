/*
 * Lets a growing trigger volume lock onto the first zombie or pumpkin it touches while searching,
 * storing it in targetTransform. PlayerShotHandler grows the volume and reads and resets state and
 * targetTransform.
 */
using System;
using UnityEngine;

[Serializable]
public class SeekerHandler : MonoBehaviour
{
    [NonSerialized]
    public static int DISABLED;

    [NonSerialized]
    public static int TARGET_SEARCH = 1;

    [NonSerialized]
    public static int TARGET_FOUND = 2;

    [NonSerialized]
    public static float SCALE_SPEED = 100f;

    public int state = TARGET_SEARCH;

    public Transform targetTransform;

    public virtual void OnTriggerEnter(Collider other)
    {
        int layer = other.gameObject.layer;
        if ((layer == StageHandler.ENEMY_ZOMBIE || layer == StageHandler.ENEMY_PUMPKIN) && state == TARGET_SEARCH && PlayerHandler.objectTransform != null)
        {
            state = TARGET_FOUND;
            targetTransform = other.transform;
        }
    }
}
