/*
 * Keeps the run's score, hit-combo, coin and distance statistics in static fields and animates
 * three pop-up TextMesh labels (combo, coins, score) plus a coin icon. Gameplay code calls the
 * static ComputeScore, ShowCoins, ShowScore, ComputeDist and FlushComboStats, which update
 * counters and start a label by setting its show flag and putting it in SCALE_DOWN. Each frame,
 * Update closes combos after a quiet period, refreshes label text when counters change, and moves
 * each label from SCALE_DOWN to FADE to IDLE. Awake must run first, because the static methods use
 * the cached static transforms and renderers without null checks. Most display work happens only
 * while LoopHandler reports PLAY_STATE with UPDATE_STATE.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class ScoreHandler : MonoBehaviour
{
    /// <summary>
    /// Values of the per-label animation state machine. SCALE_DOWN shrinks a freshly shown label
    /// back to its start size, FADE shrinks it toward zero, and IDLE means the label is not
    /// animating.
    /// </summary>
    [NonSerialized]
    public static int SCALE_DOWN = 1;
    [NonSerialized]
    public static int FADE = 2;
    [NonSerialized]
    public static int IDLE = 3;
    [NonSerialized]
    public static float START_X_SCALE = 1.5f;
    [NonSerialized]
    public static float START_Y_SCALE = 1.5f;
    [NonSerialized]
    public static float END_X_SCALE = START_X_SCALE * 1.5f;
    [NonSerialized]
    public static float END_Y_SCALE = START_Y_SCALE * 1.5f;
    [NonSerialized]
    public static float HIT_MIN_TIME = 2f;
    [NonSerialized]
    public static int ENEMY_SCORE ;
    [NonSerialized]
    public static int COIN_SCORE = 1;
    [NonSerialized]
    public static float comboTimer ;
    [NonSerialized]
    public static int currentHitComboCount ;
    [NonSerialized]
    public static int lastHitComboCount ;
    [NonSerialized]
    public static float currentScore ;
    [NonSerialized]
    public static float lastScore = -1 ;
    [NonSerialized]
    public static float distTraveled ;
    [NonSerialized]
    public static float lastDistTraveled = -1 ;
    [NonSerialized]
    public static int maxComboCount ;
    [NonSerialized]
    public static int maxHitComboCount ;
    [NonSerialized]
    public static int enemiesKilledCount ;
    [NonSerialized]
    public static int starsCollectedCount ;
    [NonSerialized]
    public static int coinsCollectedCount ;
    [NonSerialized]
    public static int scoreMultiplier = 1 ;
    [NonSerialized]
    public static int lastCoinsCollected ;
    [NonSerialized]
    public static int lastEnemyScore ;
    [NonSerialized]
    public static int latestScoreType = -1 ;
    [NonSerialized]
    public static bool showComboStat ;
    [NonSerialized]
    public static bool showCoinsStat ;
    [NonSerialized]
    public static bool showScoreStat ;
    [NonSerialized]
    private static int textComboState = IDLE ;
    [NonSerialized]
    private static int textCoinsState = IDLE ;
    [NonSerialized]
    private static int textScoreState = IDLE ;
    public TextMesh textCombo ;
    public TextMesh textCoins ;
    public TextMesh textScore ;
    /// <summary>
    /// Coin icon shown with the coins label. It is used without null checks in Update and shrinks
    /// in step with the label.
    /// </summary>
    public MeshRenderer eCoinRenderer ;
    private Transform eCoinTransform ;
    /// <summary>
    /// Static copies of the label components, shared by the static methods that run without an
    /// instance. Each Awake overwrites them, so the last instance to wake owns them.
    /// </summary>
    [NonSerialized]
    public static Transform textComboTransform ;
    [NonSerialized]
    private static MeshRenderer textComboRenderer ;
    [NonSerialized]
    public static Transform textCoinsTransform ;
    [NonSerialized]
    private static MeshRenderer textCoinsRenderer ;
    [NonSerialized]
    public static Transform textScoreTransform ;
    [NonSerialized]
    private static MeshRenderer textScoreRenderer ;

    /// <summary>
    /// Fills the static caches from the inspector-assigned labels. Any label left unassigned keeps
    /// its static slot unchanged.
    /// </summary>
    public virtual void Awake()
    {
        if ((this.textCombo ) != (null))
        {
            ScoreHandler.textComboTransform = this.textCombo .transform;
        }
        if ((this.textCombo ) != (null))
        {
            // The renderer is cast to MeshRenderer so its material alpha can be changed during the
            // fade.
            ScoreHandler.textComboRenderer = (MeshRenderer)this.textCombo .renderer;
        }
        if ((this.textCoins ) != (null))
        {
            ScoreHandler.textCoinsTransform = this.textCoins .transform;
        }
        if ((this.textCoins ) != (null))
        {
            ScoreHandler.textCoinsRenderer = (MeshRenderer)this.textCoins .renderer;
        }
        if ((this.textScore ) != (null))
        {
            ScoreHandler.textScoreTransform = this.textScore .transform;
        }
        if ((this.textScore ) != (null))
        {
            ScoreHandler.textScoreRenderer = (MeshRenderer)this.textScore .renderer;
        }
        if ((this.eCoinRenderer ) != (null))
        {
            this.eCoinTransform = this.eCoinRenderer .transform;
        }
    }

    /// <summary>
    /// Starts a fresh round. It enables the component, zeroes the stats, puts every label into IDLE
    /// with placeholder text, and sets each label to START scale. The combo hit counters and
    /// comboTimer's open-combo state are not cleared here.
    /// </summary>
    public virtual void  Init()
    {
        this.enabled = true;
        ScoreHandler.comboTimer = 0;
        ScoreHandler.currentScore = 0;
        ScoreHandler.lastScore = -1;
        ScoreHandler.distTraveled = 0;
        ScoreHandler.lastDistTraveled = -1;
        ScoreHandler.maxComboCount = ScoreHandler.maxHitComboCount = 0;
        ScoreHandler.enemiesKilledCount = ScoreHandler.starsCollectedCount = ScoreHandler.coinsCollectedCount = 0;
        ScoreHandler.lastCoinsCollected = ScoreHandler.lastEnemyScore = 0;
        ScoreHandler.scoreMultiplier = 1;
        ScoreHandler.latestScoreType = -1;
        ScoreHandler.showComboStat = false;
        ScoreHandler.showCoinsStat = false;
        ScoreHandler.showScoreStat = false;
        ScoreHandler.textComboState = ScoreHandler.IDLE;
        ScoreHandler.textCoinsState = ScoreHandler.IDLE;
        ScoreHandler.textScoreState = ScoreHandler.IDLE;
        if ((this.textCombo ) != (null))
        {
            this.textCombo .text = "x0";
        }
        if ((ScoreHandler.textComboTransform ) != (null))
        {
            ScoreHandler.textComboTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
        }
        if ((this.textCoins ) != (null))
        {
            this.textCoins .text = "0000 Coins";
        }
        if ((ScoreHandler.textCoinsTransform ) != (null))
        {
            ScoreHandler.textCoinsTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
        }
        if ((this.textScore ) != (null))
        {
            this.textScore .text = "+00000 pts";
        }
        if ((ScoreHandler.textScoreTransform ) != (null))
        {
            ScoreHandler.textScoreTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
        }
    }

    /// <summary>
    /// Runs once per frame in a fixed order: close a stale combo, refresh coin text, refresh score
    /// text, then animate combo, coins and score labels. The score block can return early, so it
    /// must stay last.
    /// </summary>
    public virtual void Update()
    {
        float dt = Time.deltaTime;
        // Limits one frame's step to 1/16 s. A long stall then advances the timers and animations
        // by at most 0.0625 instead of skipping through them in one jump.
        if (dt > 0.0625f)
        {
            dt = 0.0625f;
        }
        if (ScoreHandler.currentHitComboCount >= 1)
        {
            ScoreHandler.comboTimer += dt;
            if (ScoreHandler.currentHitComboCount != ScoreHandler.lastHitComboCount)
            {
                this.textCombo .text = RuntimeServices.op_Addition("x", ScoreHandler.currentHitComboCount);
                ScoreHandler.lastHitComboCount = ScoreHandler.currentHitComboCount;
            }
            // Closes the combo after 2 s without a hit. Only combos of 2 or more hits count toward
            // maxComboCount, and the longest run is kept in maxHitComboCount. FlushComboStats
            // applies the same rules.
            if (ScoreHandler.comboTimer >= ScoreHandler.HIT_MIN_TIME && ScoreHandler.currentHitComboCount > 0)
            {
                if (ScoreHandler.currentHitComboCount > 1)
                {
                    ScoreHandler.maxComboCount ++;
                }
                if (ScoreHandler.currentHitComboCount > ScoreHandler.maxHitComboCount)
                {
                    ScoreHandler.maxHitComboCount = ScoreHandler.currentHitComboCount;
                }
                ScoreHandler.comboTimer = 0;
                ScoreHandler.currentHitComboCount = ScoreHandler.lastHitComboCount = 0;
            }
        }
        if (ScoreHandler.lastCoinsCollected != ScoreHandler.coinsCollectedCount)
        {
            // Outside play/update the new count is only recorded and the icon is hidden, so coins
            // counted in other states never cause a pop-up later.
            if (LoopHandler.loopMainState == LoopHandler.PLAY_STATE && LoopHandler.loopSubState == LoopHandler.UPDATE_STATE)
            {
                this.eCoinRenderer .gameObject.SetActive(true);
                // The icon restarts at scale 2 for every new coin. The coins label's animation
                // then shrinks it.
                this.eCoinTransform.localScale = new Vector3(2, 2, 2);
                this.textCoins .text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, ScoreHandler.coinsCollectedCount), " Coins");
                ScoreHandler.lastCoinsCollected = ScoreHandler.coinsCollectedCount;
            }
            else
            {
                ScoreHandler.lastCoinsCollected = ScoreHandler.coinsCollectedCount;
                this.eCoinRenderer .gameObject.SetActive(false);
            }
        }
        if (ScoreHandler.lastEnemyScore != 0)
        {
            this.textScore .text = RuntimeServices.op_Addition("+", ScoreHandler.lastEnemyScore);
            this.textScore .text = RuntimeServices.op_Addition((object)this.textScore .text, " pts");
            ScoreHandler.lastEnemyScore = 0;
        }
        float alpha;
        Color color;
        if (ScoreHandler.showComboStat)
        {
            // Leaving play/update stops the animation at once. The state checks below still run
            // this frame but find IDLE.
            if (LoopHandler.loopMainState != LoopHandler.PLAY_STATE || LoopHandler.loopSubState != LoopHandler.UPDATE_STATE)
            {
                ScoreHandler.showComboStat = false;
                ScoreHandler.textComboState = ScoreHandler.IDLE;
                ScoreHandler.textComboTransform.gameObject.SetActive(false);
            }
            // Worked timing at 60 fps (dt about 0.0167): the label shrinks from 2.25 at 2/s and
            // falls below 1.5 after about 0.375 s. It then snaps to 1.5 and fades for 0.5 s at
            // 3/s.
            if (ScoreHandler.textComboState == ScoreHandler.SCALE_DOWN)
            {
                ScoreHandler.textComboTransform.localScale -= new Vector3(dt * 2, dt * 2, 0);
                if (ScoreHandler.textComboTransform.localScale.x < ScoreHandler.START_X_SCALE)
                {
                    ScoreHandler.textComboState = ScoreHandler.FADE;
                    ScoreHandler.textComboTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
                }
            }
            else if (ScoreHandler.textComboState == ScoreHandler.FADE)
            {
                ScoreHandler.textComboTransform.localScale -= new Vector3(dt * 3, dt * 3, 0);
                // Alpha drops at the same rate as scale, 3 per second, so it reaches 0 after about
                // 0.33 s while the label is still shrinking. ComputeScore sets alpha back to 1
                // when it shows the label again.
                alpha = ScoreHandler.textComboRenderer.material.color.a - (dt * 3);
                color = ScoreHandler.textComboRenderer.material.color;
                color.a = alpha;
                ScoreHandler.textComboRenderer.material.color = color;
                // The scale is clamped to zero because a negative scale would draw the label
                // mirrored. The y check below then also passes, since both axes shrink by the same
                // amount.
                if (ScoreHandler.textComboTransform.localScale.x < 0)
                {
                    ScoreHandler.textComboTransform.localScale = Vector3.zero;
                }
                if (ScoreHandler.textComboTransform.localScale.x <= 0)
                {
                    if (ScoreHandler.textComboTransform.localScale.y <= 0)
                    {
                        ScoreHandler.showComboStat = false;
                        ScoreHandler.textComboState = ScoreHandler.IDLE;
                        ScoreHandler.textComboTransform.gameObject.SetActive(false);
                    }
                }
            }
        }
        if (ScoreHandler.showCoinsStat)
        {
            if (LoopHandler.loopMainState != LoopHandler.PLAY_STATE || LoopHandler.loopSubState != LoopHandler.UPDATE_STATE)
            {
                ScoreHandler.showCoinsStat = false;
                ScoreHandler.textCoinsState = ScoreHandler.IDLE;
                ScoreHandler.textCoinsTransform.gameObject.SetActive(false);
                this.eCoinRenderer .gameObject.SetActive(false);
            }
            if (ScoreHandler.textCoinsState == ScoreHandler.SCALE_DOWN)
            {
                // The coins label and icon shrink at 1 per second. ShowCoins starts the label at
                // 1.125, which is already below START_X_SCALE, so on the first frame it switches
                // to FADE at 1.5 and takes about 1.5 s to reach zero.
                ScoreHandler.textCoinsTransform.localScale -= new Vector3(dt, dt, 0);
                this.eCoinTransform.localScale -= new Vector3(dt, dt, 0);
                if (ScoreHandler.textCoinsTransform.localScale.x < ScoreHandler.START_X_SCALE)
                {
                    ScoreHandler.textCoinsState = ScoreHandler.FADE;
                    ScoreHandler.textCoinsTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
                }
            }
            else if (ScoreHandler.textCoinsState == ScoreHandler.FADE)
            {
                ScoreHandler.textCoinsTransform.localScale -= new Vector3(dt, dt, 0);
                this.eCoinTransform.localScale -= new Vector3(dt, dt, 0);
                if (ScoreHandler.textCoinsTransform.localScale.x < 0)
                {
                    ScoreHandler.textCoinsTransform.localScale = Vector3.zero;
                    this.eCoinTransform.localScale = Vector3.zero;
                }
                if (ScoreHandler.textCoinsTransform.localScale.x <= 0)
                {
                    if (ScoreHandler.textCoinsTransform.localScale.y <= 0)
                    {
                        ScoreHandler.showCoinsStat = false;
                        ScoreHandler.textCoinsState = ScoreHandler.IDLE;
                        ScoreHandler.textCoinsTransform.gameObject.SetActive(false);
                        this.eCoinRenderer .gameObject.SetActive(false);
                    }
                }
            }
        }
        // The score label starts at 4.5 and shrinks at 1/s. It takes about 3 s to pass 1.5 and
        // then about 1.5 s more in FADE.
        if (ScoreHandler.showScoreStat)
        {
            if (LoopHandler.loopMainState != LoopHandler.PLAY_STATE || LoopHandler.loopSubState != LoopHandler.UPDATE_STATE)
            {
                ScoreHandler.showScoreStat = false;
                ScoreHandler.textScoreState = ScoreHandler.IDLE;
                ScoreHandler.latestScoreType = -1;
                ScoreHandler.textScoreTransform.gameObject.SetActive(false);
            }
            if (ScoreHandler.textScoreState == ScoreHandler.SCALE_DOWN)
            {
                ScoreHandler.textScoreTransform.localScale -= new Vector3(dt, dt, 0);
                if (ScoreHandler.textScoreTransform.localScale.x < ScoreHandler.START_X_SCALE)
                {
                    ScoreHandler.textScoreState = ScoreHandler.FADE;
                    ScoreHandler.textScoreTransform.localScale = new Vector3(ScoreHandler.START_X_SCALE, ScoreHandler.START_Y_SCALE, 1f);
                }
            }
            else if (ScoreHandler.textScoreState == ScoreHandler.FADE)
            {
                ScoreHandler.textScoreTransform.localScale -= new Vector3(dt, dt, 0);
                // The label keeps fading while either axis is above zero and the renderer is still
                // visible to a camera. If it goes off screen, it is hidden at once.
                if ((ScoreHandler.textScoreTransform.localScale.x > 0 || ScoreHandler.textScoreTransform.localScale.y > 0) && ScoreHandler.textScoreRenderer.isVisible)
                {
                    return;
                }
                ScoreHandler.showScoreStat = false;
                ScoreHandler.textScoreState = ScoreHandler.IDLE;
                ScoreHandler.latestScoreType = -1;
                // Sets z to 1 rather than zeroing the whole vector, leaving depth scale as
                // ShowScore and Init set it.
                ScoreHandler.textScoreTransform.localScale = new Vector3(0, 0, 1);
                ScoreHandler.textScoreTransform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets the run's statistics. With soft false it also disables the component, so Update
    /// stops, and hides every label and the icon. Open combo counts, comboTimer, the show flags and
    /// the animation states are left unchanged.
    /// </summary>
    public virtual void Clear(bool soft)
    {
        if (!soft)
        {
            this.enabled = false;
            if ((ScoreHandler.textComboTransform ) != (null))
            {
                ScoreHandler.textComboTransform.gameObject.SetActive(false);
            }
            if ((ScoreHandler.textCoinsTransform ) != (null))
            {
                ScoreHandler.textCoinsTransform.gameObject.SetActive(false);
            }
            if ((ScoreHandler.textScoreTransform ) != (null))
            {
                ScoreHandler.textScoreTransform.gameObject.SetActive(false);
            }
            if ((this.eCoinRenderer ) != (null))
            {
                this.eCoinRenderer .gameObject.SetActive(false);
            }
        }
        ScoreHandler.currentScore = 0;
        ScoreHandler.lastScore = -1;
        ScoreHandler.distTraveled = 0;
        ScoreHandler.lastDistTraveled = -1;
        ScoreHandler.maxComboCount = ScoreHandler.maxHitComboCount = 0;
        ScoreHandler.enemiesKilledCount = ScoreHandler.starsCollectedCount = ScoreHandler.coinsCollectedCount = 0;
        ScoreHandler.lastCoinsCollected = ScoreHandler.lastEnemyScore = 0;
        ScoreHandler.scoreMultiplier = 1;
        ScoreHandler.latestScoreType = -1;
    }

    /// <summary>
    /// With generateCombo, the award grows with the hit count. For example, score 10 as the third
    /// hit with multiplier 2 adds 10 × 3 × 2 = 60. Without generateCombo, it adds score ×
    /// multiplier and leaves the combo untouched.
    /// </summary>
    public static void  ComputeScore(int score, bool generateCombo, Vector3 newPos)
    {
        if (generateCombo)
        {
            ScoreHandler.currentHitComboCount ++;
            int comboScore = score * ScoreHandler.currentHitComboCount;
            ScoreHandler.currentScore += comboScore * ScoreHandler.scoreMultiplier;
            // Outside play/update the points still count, but comboTimer is not reset. An open
            // combo can then close on its old timer.
            if (LoopHandler.loopMainState == LoopHandler.PLAY_STATE && LoopHandler.loopSubState == LoopHandler.UPDATE_STATE)
            {
                ScoreHandler.comboTimer = 0;
                ScoreHandler.showComboStat = true;
                ScoreHandler.textComboState = ScoreHandler.SCALE_DOWN;
                // Each hit restarts the pop at 2.25, resets full opacity, and moves the label to
                // the hit's x. Its y and z stay the same.
                ScoreHandler.textComboTransform.localScale = new Vector3(ScoreHandler.END_X_SCALE, ScoreHandler.END_Y_SCALE, 1f);
                Color color = ScoreHandler.textComboRenderer.material.color;
                color.a = 1f;
                ScoreHandler.textComboRenderer.material.color = color;
                Vector3 localPosition = ScoreHandler.textComboTransform.localPosition;
                localPosition.x = newPos.x;
                ScoreHandler.textComboTransform.localPosition = localPosition;
                ScoreHandler.textComboTransform.gameObject.SetActive(true);
            }
        }
        else
        {
            ScoreHandler.currentScore += score * ScoreHandler.scoreMultiplier;
        }
    }

    /// <summary>
    /// Overwrites the total rather than adding to it. Callers pass the whole distance so far.
    /// </summary>
    public static void  ComputeDist(int dist)
    {
        ScoreHandler.distTraveled = dist;
    }

    public static void  ShowCoins()
    {
        if (LoopHandler.loopMainState == LoopHandler.PLAY_STATE && LoopHandler.loopSubState == LoopHandler.UPDATE_STATE)
        {
            ScoreHandler.showCoinsStat = true;
            ScoreHandler.textCoinsState = ScoreHandler.SCALE_DOWN;
            ScoreHandler.textCoinsTransform.gameObject.SetActive(true);
            // Both axes use END_X_SCALE. The start size is the same only while the X and Y
            // constants are equal.
            ScoreHandler.textCoinsTransform.localScale = new Vector3(ScoreHandler.END_X_SCALE * 0.5f, ScoreHandler.END_X_SCALE * 0.5f, 1f);
            Color color = ScoreHandler.textCoinsRenderer.material.color;
            color.a = 1f;
            ScoreHandler.textCoinsRenderer.material.color = color;
        }
    }

    /// <summary>
    /// Only awards above 30 are tagged as enemy scores. A smaller award is shown only when the
    /// current pop-up is not an enemy one, so it cannot cover a larger award still on screen. When
    /// it is blocked, lastEnemyScore stays unchanged.
    /// </summary>
    public static void  ShowScore(int bonusScore, Vector3 newPos)
    {
        if (LoopHandler.loopMainState == LoopHandler.PLAY_STATE && LoopHandler.loopSubState == LoopHandler.UPDATE_STATE)
        {
            if (bonusScore > 30 || ScoreHandler.latestScoreType != ScoreHandler.ENEMY_SCORE)
            {
                ScoreHandler.showScoreStat = true;
                ScoreHandler.textScoreState = ScoreHandler.SCALE_DOWN;
                if (bonusScore > 30)
                {
                    ScoreHandler.latestScoreType = ScoreHandler.ENEMY_SCORE;
                }
                else
                {
                    ScoreHandler.latestScoreType = ScoreHandler.COIN_SCORE;
                }
                ScoreHandler.textScoreTransform.position = newPos;
                // The label is placed at newPos and raised by 1 world unit, so it appears above
                // the spot that earned the points.
                float raisedY = ScoreHandler.textScoreTransform.position.y + 1f;
                Vector3 position = ScoreHandler.textScoreTransform.position;
                position.y = raisedY;
                ScoreHandler.textScoreTransform.position = position;
                ScoreHandler.textScoreTransform.localScale = new Vector3(ScoreHandler.END_X_SCALE * 2f, ScoreHandler.END_Y_SCALE * 2f, 1f);
                ScoreHandler.textScoreTransform.gameObject.SetActive(true);
                // Only stores the multiplied amount. Update writes the "+N pts" text on its next
                // frame.
                ScoreHandler.lastEnemyScore = bonusScore * ScoreHandler.scoreMultiplier;
            }
        }
    }

    /// <summary>
    /// Closes the open combo at once by the same recording rules as the timeout in Update, then
    /// sends the combo label into FADE. showComboStat is not set here, so the fade plays only if
    /// the label is already being shown.
    /// </summary>
    public static void  FlushComboStats()
    {
        if (ScoreHandler.currentHitComboCount > 0)
        {
            if (ScoreHandler.currentHitComboCount > 1)
            {
                ScoreHandler.maxComboCount ++;
            }
            if (ScoreHandler.currentHitComboCount > ScoreHandler.maxHitComboCount)
            {
                ScoreHandler.maxHitComboCount = ScoreHandler.currentHitComboCount;
            }
        }
        ScoreHandler.comboTimer = 0;
        ScoreHandler.currentHitComboCount = ScoreHandler.lastHitComboCount = 0;
        ScoreHandler.textComboState = ScoreHandler.FADE;
    }
}
