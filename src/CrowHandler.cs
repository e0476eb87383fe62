/*
 * Drives a crow helper that grows in near the player, follows a point beside the player and flies
 * into obstacles that its seeker locks onto, until a timer sends it upward and away. InitElement
 * spawns or refreshes the crow, and Update runs the states NONE, BORN, LIVE, DEAD and back to
 * NONE. In BORN and LIVE the seeker's state picks the action: while it searches, the crow follows
 * the player; once it has a target, the crow homes in, marks that element DEAD and clears the
 * seeker so it searches again. OnTriggerStay sets a short z push, and objectTransform and subState
 * are static, so every instance shares them.
 */
using UnityEngine;

[System.Serializable]
public class CrowHandler:MonoBehaviour {
 [System.NonSerialized]
 static public int BORN;
 [System.NonSerialized]
 static public int NONE = -1;
 [System.NonSerialized]
 static public int LIVE = 1;
 [System.NonSerialized]
 static public int DEAD = 2;
 
 [System.NonSerialized]
 static public int REACH_OBSTACLE = 3;
 [System.NonSerialized]
 static public int REACH_PLAYER = 4;
 [System.NonSerialized]
 static public int STICK_PLAYER = 5;

 [System.NonSerialized]
 static public float SPEED = 7.0f;
 [System.NonSerialized]
 static public float Y_SPEED_DELTA = 0.5f;
 
  /** ************************************************ **
  **
  ** INSTANCE
  **
  ** ************************************************ **/
 [System.NonSerialized]
 static public Vector3 OFFSET = new Vector3(0.7f ,3.0f, 0);
 
 //RUN TIME
 private int state = NONE;
 /// <summary>
 /// Static, so it is shared by every crow rather than held per instance.
 /// </summary>
 [System.NonSerialized]
 static public int subState = NONE;
 [System.NonSerialized]
 static public int causeOfDeath = NONE;
 /// <summary>
 /// Set on the first InitElement call; ObstacleSeeker accepts no target until this is non-null.
 /// </summary>
 [System.NonSerialized]
 static public Transform objectTransform;
 
 public Animator crowAnimator;
 public ObstacleSeeker seekerScript;
 
 private float fxBonusParticlesTimer;
 
 //for custom movement
 private Vector3 moveDirection = Vector3.zero;
 
 public Transform playerTransform;
 
 private bool zoomIn = false;
 private float zoomInTimer = 0.0f;
 
 /// <summary>
 /// Seconds of LIVE time spent following the player; time spent hunting a target does not count.
 /// </summary>
 private float crowTTL = 12.0f;
 private float crowTimer = 0.0f; //timer for the TTL
 
 /// <summary>
 /// Scratch vector reused each frame to build target positions without allocating.
 /// </summary>
 private Vector3 tmpVec = Vector3.zero;
  
  /** ************************************************ **
  **
  ** COMMON FUNCTIONS
  **
  ** ************************************************ **/
 public void  LoadInGameAssets (){
 }
 
 public void  UnloadInGameAssets (){
 }
 
 public void  Start (){
  //alpha for the animation
  if(crowAnimator.layerCount == 2)
   crowAnimator.SetLayerWeight(1,1.0f);
   
  LoadInGameAssets();
 }
 
 /// <summary>
 /// From NONE this spawns a fresh crow; in any other state it only restarts the TTL and returns to
 /// BORN. A crow already at scale 0.65 passes the growth clamp on the next frame and goes straight
 /// back to LIVE.
 /// </summary>
 public void  InitElement (Vector3 playerPosition){
  if(objectTransform == null) {
   objectTransform = transform;
   // Requires the object to have a parent; moving it up to the grandparent keeps the crow from
   // inheriting the player's own motion.
   objectTransform.parent = objectTransform.parent.parent; //child of the player's parent
  }
  
   
  if(state == NONE) {
   gameObject.SetActive(true);
   state = BORN;
   subState = REACH_PLAYER;
   
   seekerScript.targetTransform = null;
   seekerScript.state = SeekerHandler.TARGET_SEARCH;
   
   zoomIn = false;
   zoomInTimer = 0;
   
   crowTimer = 0.0f;
   
   // Spawns 1.79 left of and 10 above the player at zero scale, so it visibly grows in while it
   // descends.
   tmpVec = playerTransform.position;
   tmpVec.x -= 1.79f;
   tmpVec.y += 10;
   
   objectTransform.position = tmpVec;
   
   objectTransform.localScale = Vector3.zero;
  }
  else {
   crowTimer = 0.0f;
   state = BORN;
  }
 }
 
 public void  Update (){
  // Frozen animation while paused; the check below brings it back to at least double speed on resume.
  if(LoopHandler.gameInPause) {
   crowAnimator.speed = 0;
   return;
  }
   
  // Restores the speed set to 0 during pause, with 2 as the minimum.
  if(crowAnimator.speed < 2.0f)
   crowAnimator.speed = 2.0f;
  
  float dTime = Time.deltaTime;
  // Caps the frame time so a hitch cannot teleport the crow; a 0.2 s frame moves it only as far as
  // a 0.0625 s one.
  if(dTime > 0.0625f) dTime = 0.0625f;
  
  Vector3 vec = Vector3.zero;
  float step = 0.0f;
  
  if(state == BORN) {
   // Grows 2.5 scale units per second, so going from 0 to the 0.65 cap takes about 0.26 s.
   objectTransform.localScale += new Vector3(dTime,dTime,dTime)*2.5f;
   
   if(objectTransform.localScale.x > 0.65f) {
    objectTransform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
    state = LIVE;
   }
   
   if(seekerScript.state == SeekerHandler.TARGET_SEARCH) {
    if(subState == REACH_PLAYER) {
     // The follow point is 1.79 right of and 3.55 above the player, pushed 2 further along z while
     // zoomIn is set.
     tmpVec = playerTransform.position;
     tmpVec.x += 1.79f;
     tmpVec.y += 3.55f;
     if(zoomIn)
      tmpVec.z += 2.0f;
     
     moveDirection = tmpVec - objectTransform.position;
          
     // Only a tenth of the normal speed while growing in: 0.7 units per second, against 14 once
     // LIVE.
     step = SPEED*0.1f*dTime;
     
     // Once the remaining distance is under one step, the crow stops moving and switches to
     // sticking, which avoids overshooting the point.
     if(moveDirection.sqrMagnitude >= step*step) {
      moveDirection = moveDirection.normalized * step;
      objectTransform.position += moveDirection;
     }
     //condition to get inside the player's ring
     else {
      subState = STICK_PLAYER;
     }
    }
    else if(subState == STICK_PLAYER) {
     tmpVec = playerTransform.position;
     tmpVec.x += 1.79f;
     tmpVec.y += 3.55f;
     if(zoomIn)
      tmpVec.z += 2.0f;
     
     // While sticking, x and y are copied from the follow point outright, and only z is eased at
     // 14 units per second, so a zoom push slides rather than jumps.
     moveDirection.z = tmpVec.z - objectTransform.position.z;
          
     step = SPEED*2.0f*dTime;
     
     if(Mathf.Abs(moveDirection.z) >= step) {
      moveDirection.z = Mathf.Sign(moveDirection.z) * step;
      tmpVec.z = objectTransform.position.z + moveDirection.z;
     }
     
     objectTransform.position = tmpVec;
    }
   }
   //available target check
   else if(seekerScript.state == SeekerHandler.TARGET_FOUND) {
    // The target object was destroyed, so the seeker goes back to searching.
    if(seekerScript.targetTransform == null) {
     seekerScript.state = SeekerHandler.TARGET_SEARCH;
    }
    else if(seekerScript.eh != null) {
     vec = seekerScript.targetTransform.position;
     // Aims above the target's origin, 1 unit for ROCK and 3 for FORK, and at the origin for any
     // other type.
     if(seekerScript.eh.elementType == ElementHandler.ROCK) {
      vec.y += 1.0f;
     }
     else if(seekerScript.eh.elementType == ElementHandler.FORK) {
      vec.y += 3.0f;
     }
  
     moveDirection = vec - objectTransform.position;
    
     step = SPEED*2.0f*dTime;
     
     // Counts as a hit when the crow is within one step. The obstacle is marked DEAD and its
     // collider disabled so it stops colliding.
     if(moveDirection.sqrMagnitude < step*step) {
      //explode the seeked obstacle
      seekerScript.eh.state = DEAD;
      seekerScript.eh.timer = 0;
      if(seekerScript.eh.collider != null)
       seekerScript.eh.collider.enabled = false;
      
      //seek for another target
      seekerScript.targetTransform = null;
      seekerScript.eh = null;
     }
     
     // The crow still takes this frame's step toward the old aim point after a hit.
     moveDirection = moveDirection.normalized * step;
     
     objectTransform.position += moveDirection;
    }
   }
   
   // zoomIn stays set for 0.5 s after the last qualifying trigger contact.
   if(zoomIn) {
    zoomInTimer += dTime;
    
    if(zoomInTimer >= 0.5f) {
     zoomInTimer = 0;
     zoomIn = false;
    }
   }
  }
  else if(state == LIVE) {
   if(seekerScript.state == SeekerHandler.TARGET_SEARCH) {
    if(subState == REACH_PLAYER) {
     tmpVec = playerTransform.position;
     tmpVec.x += 1.79f;
     tmpVec.y += 3.55f;
     if(zoomIn)
      tmpVec.z += 2.0f;
     
     moveDirection = tmpVec - objectTransform.position;
          
     step = SPEED*2.0f*dTime;
     
     if(moveDirection.sqrMagnitude >= step*step) {
      moveDirection = moveDirection.normalized * step;
      objectTransform.position += moveDirection;
     }
     //condition to get inside the player's ring
     else {
      subState = STICK_PLAYER;
     }
    }
    else if(subState == STICK_PLAYER) {
     tmpVec = playerTransform.position;
     tmpVec.x += 1.79f;
     tmpVec.y += 3.55f;
     if(zoomIn)
      tmpVec.z += 2.0f;
     
     moveDirection.z = tmpVec.z - objectTransform.position.z;
          
     step = SPEED*2.0f*dTime;
     
     if(Mathf.Abs(moveDirection.z) >= step) {
      moveDirection.z = Mathf.Sign(moveDirection.z) * step;
      tmpVec.z = objectTransform.position.z + moveDirection.z;
     }
     
     objectTransform.position = tmpVec;
    }
    
    //aging of the crow
    crowTimer += dTime;
    
    //the crow's time expired
    if(crowTimer >= crowTTL)
     state = DEAD;
   }
   //available target check
   else if(seekerScript.state == SeekerHandler.TARGET_FOUND) {
    // Resets to REACH_PLAYER, so after a hunt the crow flies back to the follow point instead of
    // snapping onto it.
    subState = REACH_PLAYER;
    
    if(seekerScript.targetTransform == null) {
     seekerScript.state = SeekerHandler.TARGET_SEARCH;
    }
    else if(seekerScript.eh != null) {
     vec = seekerScript.targetTransform.position;
     if(seekerScript.eh.elementType == ElementHandler.ROCK) {
      vec.y += 1.0f;
     }
     else if(seekerScript.eh.elementType == ElementHandler.FORK) {
      vec.y += 3.0f;
     }

     moveDirection = vec - objectTransform.position;
    
     step = SPEED*2.0f*dTime;
     
     if(moveDirection.sqrMagnitude < step*step) {
      //explode the seeked obstacle
      seekerScript.eh.state = DEAD;
      seekerScript.eh.timer = 0;
      if(seekerScript.eh.collider != null)
       seekerScript.eh.collider.enabled = false;
      
      //seek for another target
      seekerScript.targetTransform = null;
      seekerScript.eh = null;
     }
     
     moveDirection = moveDirection.normalized * step;
     
     objectTransform.position += moveDirection;
    }
   }
   
   if(zoomIn) {
    zoomInTimer += dTime;
    
    if(zoomInTimer >= 0.5f) {
     zoomInTimer = 0;
     zoomIn = false;
    }
   }
  }
  else if(state == DEAD) {
   // Rises at 7 units per second; once it is at or above y 15, it clears the player's crow flag
   // and returns to NONE so InitElement can spawn it again.
   Vector3 vecTmp = objectTransform.position;
   vecTmp.y = objectTransform.position.y + SPEED*dTime;
   objectTransform.position = vecTmp;
   
   if(objectTransform.position.y >= 15.0f) {
    PlayerHandler.enableCrow = false;
    state = NONE;
   }
  }
 }
 
 public void  OnDestroy (){
  UnloadInGameAssets();
 }
 
 /// <summary>
 /// Only a LIVE crow reacts; touching a platform or an enemy makes the follow point move 2 along z
 /// for a short time.
 /// </summary>
 public void  OnTriggerStay ( Collider other ){
  if(state == LIVE) {
   int layerID = other.gameObject.layer;
   
   if( layerID == StageHandler.PLATFORM
    || layerID == StageHandler.ENEMY_ZOMBIE
    || layerID == StageHandler.ENEMY_PUMPKIN)
    zoomIn = true;
  }
 }
}
