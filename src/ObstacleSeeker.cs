/*
 * A trigger volume that locks onto the first obstacle-layer collider it touches while it is
 * searching and holds no target, storing that collider's transform and ElementHandler. CrowHandler
 * homes in on them, then clears both and resets the state to resume the search.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleSeeker:MonoBehaviour{
 /// <summary>
 /// Has no initializer, so it is 0.
 /// </summary>
 [System.NonSerialized]
 static public int DISABLED;
 [System.NonSerialized]
 static public int TARGET_SEARCH = 1;
 [System.NonSerialized]
 static public int TARGET_FOUND = 2;
 [System.NonSerialized]
 static public float SCALE_SPEED = 100.0f;

 /** ************************************************ **
  **
  ** INSTANCE
  **
  ** ************************************************ **/
 public int state = TARGET_SEARCH;
 //info on the obstacle seeked
 public Transform targetTransform;
 public ElementHandler eh;
 
 /// <summary>
 /// Ignored until a crow transform exists; while a target is held, further obstacles are not
 /// considered.
 /// </summary>
 public void  OnTriggerStay ( Collider other ){
  int layerID = other.gameObject.layer;
  
  if( layerID == StageHandler.OBSTACLE
   && state == TARGET_SEARCH && CrowHandler.objectTransform != null
   && targetTransform == null) {
   
   state = TARGET_FOUND;
   targetTransform = other.transform;
   eh = (ElementHandler)other.gameObject.GetComponent(typeof(ElementHandler));
  }
 }
}
