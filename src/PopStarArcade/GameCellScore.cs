/*
 * Floating score label reused through the object cache. It takes its value from the instigating
 * cell or from a numeric label, flies to a target label and fades. Only then does it add its score
 * to PSALogic's game factors and return itself to the cache. A label with a masterScore template
 * also feeds a per-pop master label, shared through the static masterScores table keyed by popId.
 * The master appears on a last pop or once popNumber exceeds 8, and after a last pop it plays its
 * own rise and fade before unregistering. instanceCount tracks non-master labels in flight, and a
 * disable that leaves it at zero starts GameFXManager.ProcessClearStage(false).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade
{
    /// <summary>
    /// Game cell score.
    /// </summary>
    public class GameCellScore : MonoBehaviour
    {
	    public PSAScoreType scoreType;
        public UILabel labelScore;
        /// <summary>
        /// Template for the shared per-pop master label. When it is left empty, no master is fed.
        /// </summary>
        public GameCellScore masterScore;
        public Transform targetTransform;
        public float moveDelay;
        /// <summary>
        /// A master never runs the fly-and-fade sequence and is not counted in instanceCount.
        /// </summary>
        public bool isMaster;
		[NonSerialized]
        public int popId;
		public AudioClip audioScore;

		public iTween.EaseType easeType = iTween.EaseType.easeOutQuart;
		public Vector3 targetPunchScale = new Vector3(0.3f, 0.3f, 0.0f);
        public float targetPunchTime = 0.2f;
        public float tweenTime = 1.0f;
        public float delayPop = 0.1f;
        public float moveTime = 1.0f;
        public float alphaStartTime = 0.5f;
        public float alphaTime = 0.2f;

        public float lastMoveUp = 150.0f;
        public iTween.EaseType lastEaseType = iTween.EaseType.easeOutCirc;
        /// <summary>
        /// Allowed local x range for a master's last-pop position.
        /// </summary>
        public Vector2 lastRangeX = new Vector2(-223, 223);
        public float lastDuration = 2.0f;
        public float lastAlphaStartTime = 1.0f;

        private int mScore;
		[NonSerialized]
        public PSACell popCell;

        /// <summary>
        /// mInit makes Init run once per activation. mProcessed records that the score reached the
        /// game factors before the object was disabled.
        /// </summary>
        private bool mInit = false;
        private bool mProcessed = false;
        private Vector3 mOriginPosition;
        private Vector3 mOriginScale;
        private UILabel mTargetLabel;
        private TweenScale mTweenScale;
        private TweenPosition mTweenPosition;

        private GameCellScore mMasterScore;

        /// <summary>
        /// Number of enabled non-master labels. A disable that finds it at zero starts the
        /// clear-stage coroutine.
        /// </summary>
        public static int instanceCount = 0;
        /// <summary>
        /// One master per popId, created on first request and removed after its last-pop sequence.
        /// </summary>
        public static Dictionary<int, GameCellScore> masterScores = new Dictionary<int, GameCellScore>();

        public int score
        {
            get { return this.mScore; }
            // The text uses thousands separators (N0), and an active master punches its scale on
            // every change.
            set
            {
                this.mScore = value;
                this.labelScore.text = this.mScore.ToString("N0");
                if (this.isMaster && this.gameObject.activeSelf)
                {
                    iTween.PunchScale(this.gameObject, this.targetPunchScale, this.targetPunchTime);
                }
            }
        }

        /// <summary>
        /// Returns the registered master for popId, or creates one from template in an inactive
        /// state, so it only appears once ProcessMove activates it.
        /// </summary>
        public static GameCellScore GetMasterScore(int popId, GameCellScore template)
        {
            GameCellScore gameCellScore;
            if (masterScores.TryGetValue(popId, out gameCellScore))
            {
                return gameCellScore;
            }
            gameCellScore = ObjectCacheManager.instance.Instantiate<GameCellScore>(template);
            gameCellScore.gameObject.SetActive(false);
            gameCellScore.popId = popId;
            masterScores.Add(popId, gameCellScore);
            return gameCellScore;
        }

        /// <summary>
        /// Unknown ids are ignored. Otherwise the master is unregistered and its object goes back
        /// to the cache.
        /// </summary>
        public static void RemoveMasterScore(int popId)
        {
            GameCellScore gameCellScore;
            if (!masterScores.TryGetValue(popId, out gameCellScore))
            {
                return;
            }
            masterScores.Remove(popId);
            ObjectCacheManager.instance.Return(gameCellScore.gameObject);
        }

        void Awake()
        {
            if (!this.labelScore)
            {
                this.labelScore = GetComponent<UILabel>();
            }
        }

        /// <summary>
        /// Caches the position, the scale, the target's label and the tween components, and clears
        /// mProcessed for this run.
        /// </summary>
        private void Init()
        {
            if (this.mInit)
            {
                return;
            }

            this.mOriginPosition = this.transform.position;
            this.mOriginScale = this.transform.localScale;
            if (this.targetTransform)
            {
                this.mTargetLabel = this.targetTransform.GetComponent<UILabel>();
            }
            this.mTweenScale = GetComponent<TweenScale>();
            this.mTweenPosition = GetComponent<TweenPosition>();

            this.mInit = true;
            this.mProcessed = false;
        }

        /// <summary>
        /// A cell instigator supplies its cellScore. A label instigator supplies its text read as
        /// an integer after commas are removed, so "1,250" gives 1250. Anything else leaves the
        /// score unchanged.
        /// </summary>
        void OnInstigator(object instigator)
        {
            this.Init();

            this.popCell = instigator as PSACell;
            if (this.popCell)
            {
                this.score = this.popCell.cellInfo.cellScore;
            }

            int value;
            if (instigator is UILabel && int.TryParse((instigator as UILabel).text.Replace(",", string.Empty), out value))
            {
                this.score = value;
            }
        }

        IEnumerator ProcessMove()
        {
            // The whole sequence applies only to non-master labels; for a master the coroutine
            // ends at once.
            if (!this.isMaster)
            {
                if (this.moveDelay > 0)
                {
                    yield return new WaitForSeconds(this.moveDelay);
                }

                if (this.targetTransform)
                {
                    // MoveTo starts one frame after earlier tweens are stopped. One frame later,
                    // if no iTween component exists, an error is logged noting whether one existed
                    // beforehand.
                    bool tween = GetComponent<iTween>();
                    iTween.Stop(this.gameObject);
                    yield return null;
                    iTween.MoveTo(this.gameObject, iTween.Hash("position", this.targetTransform.position, "time", this.moveTime, "easetype", this.easeType.ToString()));
                    yield return null;
                    if (!GetComponent<iTween>())
                    {
                        Debug.LogError("iTween ignored!!! - " + (tween ? "Exist" : "NotExist"));
                    }
                }

                if (this.mTargetLabel)
                {
                    // The label grows to the target label's size, so a 40-point target over a
                    // 20-point label scales by 2.
                    float fontScale = (float)this.mTargetLabel.fontSize / this.labelScore.fontSize;
                    iTween.ScaleTo(this.gameObject, new Vector3(fontScale, fontScale, 1.0f), this.moveTime);
                }

                if (this.masterScore)
                {
                    // The cell's score is added to the master for its popId.
                    this.mMasterScore = GameCellScore.GetMasterScore(this.popCell.cellInfo.popId, this.masterScore);
                    this.mMasterScore.score += this.popCell.cellInfo.cellScore;

                    if (this.popCell.cellInfo.lastPop || this.popCell.cellInfo.popNumber > 8)
                    {
                        this.mMasterScore.gameObject.SetActive(true);
                        if (this.popCell.cellInfo.lastPop)
                        {
                            this.mMasterScore.PlayLast(this.popCell.cellInfo.cell.transform.position);
                        }
                        else
                        {
                            iTween.Stop(this.mMasterScore.gameObject, "move");
                            // Otherwise the master moves in 0.1 s to two thirds of this label's
                            // world position.
                            iTween.MoveTo(this.mMasterScore.gameObject, this.transform.position * 2.0f / 3.0f, 0.1f);
                        }
                    }
                }

                // The score reaches the game factors only after the fade. A disable before that
                // point leaves mProcessed false, and OnDisable reports it.
                yield return new WaitForSeconds(this.alphaStartTime);
                TweenColor.Begin(this.gameObject, this.alphaTime, new Color(1.0f, 1.0f, 1.0f, 0.0f));
                yield return new WaitForSeconds(this.alphaTime);

                PSALogic.instance.gameFactors.AddScore(this.score, this.scoreType);

                if (this.mTargetLabel)
                {
                    iTween.Stop(this.mTargetLabel.gameObject);
                    this.mTargetLabel.transform.localScale = new Vector3(1, 1, 1);
                    iTween.PunchScale(this.mTargetLabel.gameObject, this.targetPunchScale, this.targetPunchTime);
                }

                if (this.audioScore)
                {
                    SoundManager.instance.PlaySound(this.audioScore, SoundType.FX);
                }

                // Cleared so that the pooled object starts fresh when it is next enabled.
                this.mScore = 0;
                this.mInit = false;
                this.mProcessed = true;
                ObjectCacheManager.instance.Return(this.gameObject);
            }
        }

        void OnEnable()
        {
            // Clearing mInit forces Init to recapture positions and components each time the
            // pooled object is reused.
            this.mInit = false;
            this.Init();
            this.labelScore.alpha = 1.0f;
            this.transform.localScale = new Vector3(1, 1, 1);
            if (!this.isMaster)
            {
                instanceCount++;
            }
            StartCoroutine(ProcessMove());
        }

        void OnDisable()
        {
            // Disables in edit mode skip all bookkeeping.
            if (!Application.isPlaying)
            {
                return;
            }
            if (!this.isMaster)
            {
                instanceCount--;
                if (!this.mProcessed)
                {
                    Debug.LogException(new Exception("GameCellScore.OnDisable() exception : not applied score to factor !!!"));
                }
            }
            iTween.Stop(this.gameObject);

			// Any disable, a master's included, that finds no non-master labels left starts the
			// clear-stage coroutine.
			if (GameFXManager.instance && instanceCount == 0)
			{
				GameFXManager.instance.StartCoroutine(GameFXManager.instance.ProcessClearStage(false));
			}
		}

        public void PlayLast(Vector3 position)
        {
            StartCoroutine(ProcessLastPop(position));
        }

        /// <summary>
        /// Places the label at the given world position but keeps its own local z and clamps local
        /// x to lastRangeX, so -300 becomes -223 with the defaults. It then rises by lastMoveUp and
        /// scales over lastDuration, fading during the part after lastAlphaStartTime (1 s of 2 by
        /// default). Finally it unregisters itself, which returns it to the cache.
        /// </summary>
        IEnumerator ProcessLastPop(Vector3 position)
        {
            float zTranslation = this.transform.localPosition.z;
            this.transform.position = position;
            Vector3 localPosition = this.transform.localPosition;
            localPosition.z = zTranslation;
            localPosition.x = Mathf.Clamp(localPosition.x, this.lastRangeX.x, this.lastRangeX.y);
            this.transform.localPosition = localPosition;

            if (this.mTweenPosition)
            {
                this.mTweenPosition.from = localPosition;
                this.mTweenPosition.to = localPosition + Vector3.up * this.lastMoveUp;
                this.mTweenPosition.duration = this.lastDuration;
                this.mTweenPosition.ResetToBeginning();
                this.mTweenPosition.enabled = true;
            }

            if (this.mTweenScale)
            {
                this.mTweenScale.duration = this.lastDuration;
                this.mTweenScale.ResetToBeginning();
                this.mTweenScale.enabled = true;
            }

            yield return new WaitForSeconds(this.lastAlphaStartTime);
            float alphaDuration = this.lastDuration - this.lastAlphaStartTime;
            TweenColor.Begin(this.gameObject, alphaDuration, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            yield return new WaitForSeconds(alphaDuration);

            if (this.mTweenPosition)
            {
                this.mTweenPosition.enabled = false;
            }
            if (this.mTweenScale)
            {
                this.mTweenScale.enabled = false;
            }

            this.mScore = 0;
            this.mInit = false;
            GameCellScore.RemoveMasterScore(this.popId);
        }
    }
}
