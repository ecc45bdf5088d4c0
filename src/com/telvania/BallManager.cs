/*
 * Runs the throwing side of play: it keeps a pool of balls, places one in hand at a random spot,
 * turns mouse drags into slingshot throws and feeds the aim to BallTrajectory. It reacts to
 * GameStateManager's static events, so its behaviour follows the event order: GameStarted spawns a
 * ball and starts the TouchListener coroutine, and GameEnded stops input. ThrowMissed and ground
 * hits may spawn again. The tutorial reuses the same input methods, driven by a scripted hand, and
 * then hands control to GameStateManager.StartGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania {
	public class BallManager : MonoBehaviour {

		/// <summary>
		/// Throw speed gained per world unit of drag distance; together with maxVelocity it is
		/// passed to the trajectory helper in Start so both sides compute the same speed.
		/// </summary>
		public float velocityPerUnit;
		public float maxVelocity;
		public BallTrajectory trajecotryHelper;
		[Tooltip("Maximum number of balls that will be cached so that the player can shoot one after another without waiting for a ball to completely fade out.")]
		public int ballCacheSize;
		[Tooltip("Reference to the ball prefab.")]
		public Ball ballPrefab;
		/// <summary>
		/// Pool of inactive balls. It grows past ballCacheSize when SpawnBall finds it empty, and
		/// Recycle and OnGameStarted return balls to it.
		/// </summary>
		private Queue<Ball> balls;
		/// <summary>
		/// Ball currently in hand, kinematic and glowing; null from a throw until the next spawn.
		/// </summary>
		private Ball activeBall;
		
		/// <summary>
		/// Gates TouchListener only; SmartSpawnBall checks the static GameStateManager.isGameActive
		/// instead.
		/// </summary>
		private bool isGameActive;

		/// <summary>
		/// Thrown balls not yet cleared; emptied by GameStateManager.OnResetGameRequested.
		/// </summary>
		public HashSet<Ball> ballsInPlay;

		[Tooltip("Area within which the ball can be spawned.")]
		public float xMin; 
		[Tooltip("Area within which the ball can be spawned.")]
		public float xMax;
		[Tooltip("Area within which the ball can be spawned.")]
		public float yMin;
		[Tooltip("Area within which the ball can be spawned.")]
		public float yMax;
		public float easyXMin, easyYMin;

		[SerializeField]
		Transform minPos, maxPos, easyPos;

		public GameObject tutorialHand;
		public CanvasGroup[] tutorialText;
		public Button button;

		public TimeManager timeManager;
		public MilestoneManager milestoneManager;

		private Sprite ballSprite;

		public float maxWidth = 5f;

		void Awake() {
			balls = new Queue<Ball>();
			ballsInPlay = new HashSet<Ball>();
		}

		/// <summary>
		/// Waits one frame before reading the sprite, then fills the pool at one ball per frame;
		/// each cached ball starts inactive.
		/// </summary>
		IEnumerator Start() {
			yield return null;
			trajecotryHelper.SetVelocity(velocityPerUnit, maxVelocity);

			ballSprite = milestoneManager.GetBallSprite();

			for (int i = 0; i < ballCacheSize; i++) {
				Ball ball = Instantiate(ballPrefab);
				ball.name = "Ball " + i;
				ball.gameObject.SetActive(false);
				balls.Enqueue(ball);
				ball.Initialize(this, ballSprite);
				yield return null;
			}
		}

		void OnEnable() {
			GameStateManager.StartTutorial += OnStartTutorial;
			GameStateManager.StopTutorial += OnStopTutorial;
			GameStateManager.GameStarted += OnGameStarted;
			GameStateManager.GameEnded += OnGameFinishedEvent;
			GameStateManager.ThrowMissed += OnThrowMissed;
			GameStateManager.BallCollidedWithGround += SmartSpawnBall;

			GameStateManager.GamePaused += OnGamePaused;
			GameStateManager.GameResumed += OnGameResumed;

			GameStateManager.BallSelected += OnBallSelected;
		}

		void OnDisable() {
			GameStateManager.StartTutorial -= OnStartTutorial;
			GameStateManager.StopTutorial -= OnStopTutorial;
			GameStateManager.GameStarted -= OnGameStarted;
			GameStateManager.GameEnded -= OnGameFinishedEvent;
			GameStateManager.ThrowMissed -= OnThrowMissed;
			GameStateManager.BallCollidedWithGround -= SmartSpawnBall;
			GameStateManager.GamePaused -= OnGamePaused;
			GameStateManager.GameResumed -= OnGameResumed;
			GameStateManager.BallSelected -= OnBallSelected;
		}

		/// <summary>
		/// In arcade mode GameStateManager has already taken a life before raising ThrowMissed, so
		/// zero here means the last life is gone and the game ends.
		/// </summary>
		public void OnThrowMissed() {

			if (GameStateManager.livesLeft > 0) {
				SmartSpawnBall();
			} 
			else {
				GameStateManager.Instance.OnGameEnded();
			}
			
		}

		/// <summary>
		/// Spawns only when the game is running, nothing is in hand, a life remains and no thrown
		/// ball is still in play.
		/// </summary>
		void SmartSpawnBall() {
			if (GameStateManager.isGameActive && activeBall == null && GameStateManager.livesLeft >= 1 && ballsInPlay.Count == 0) {
				SpawnBall();
			}
		}

		/// <summary>
		/// Keeps the chosen sprite for balls created later and applies it to the pool.
		/// </summary>
		void OnBallSelected(BallElement ball) {
			ballSprite = ball.ballImage.sprite;
			SetBallSprite();
		}

		/// <summary>
		/// Only pooled balls get the sprite; the ball in hand and balls in flight keep theirs.
		/// </summary>
		void SetBallSprite() {
			milestoneManager.GetBallSprite();

			foreach (Ball ball in balls) {
				ball.SetSprite(ballSprite);
			}
		}

		public void OnGameStarted() {
			// A ball left in hand by the tutorial or the last game is returned to the pool first, so
			// SpawnBall does not drop it.
			if (activeBall != null) {
				activeBall.gameObject.SetActive(false);
				balls.Enqueue(activeBall);
				activeBall = null;
			}
			// Pooled balls get the current sprite before SpawnBall takes one.
			SetBallSprite();
			SpawnBall();
			isGameActive = true;
			StartCoroutine("TouchListener");
		}

		/// <summary>
		/// StopAllCoroutines halts TouchListener and any tutorial coroutine on this component, but
		/// OnGameResumed restarts only TouchListener. A drag in progress is dropped without a
		/// throw.
		/// </summary>
		public void OnGamePaused() {
			StopAllCoroutines();
			if (isDragging) {
				trajecotryHelper.EndDrag();
				isDragging = false;
			}
		}

		public void OnGameResumed() {
			StartCoroutine("TouchListener");
		}

		/// <summary>
		/// Polls the mouse once per frame: a press may start a drag, after which each frame either
		/// releases (throw) or updates the aim. The loop ends on the frame after isGameActive is
		/// cleared.
		/// </summary>
		IEnumerator TouchListener() {
			while (isGameActive) {
				if (!isDragging) {
                    if (Input.GetMouseButtonDown(0)) {
                        OnMouseButtonDown(Input.mousePosition);
                    }
				} else {
					if (Input.GetMouseButtonUp(0)) {
						OnMouseButtonUp(Input.mousePosition);
					} else if (isDragging) {
						OnDrag (Input.mousePosition);
					}

				}
				yield return null;
			}
		}

		private bool isDragging;

		/// <summary>
		/// touchCount counts every press, even with no ball in hand or a touch off the ball; a drag
		/// starts only if the ball accepts the point.
		/// </summary>
		void OnMouseButtonDown(Vector2 mousePosition) {
			GameStateManager.touchCount++;
			Vector2 touchPoint = Camera.main.ScreenToWorldPoint(mousePosition);

			if (activeBall == null) {
				return;
			}

			// Check for validity
			if (activeBall.isValidTouch (touchPoint)) {
				trajecotryHelper.StartDrag (activeBall.transform.position);
				isDragging = true;
			}
		}

		/// <summary>
		/// Spawn point of the ball in hand; both the throw and the aim measure from here.
		/// </summary>
		Vector2 ballPosition;
		Vector2 touchEndPosition;

		/// <summary>
		/// The ball flies opposite to the drag, at drag distance times velocityPerUnit capped at
		/// maxVelocity. E.g. with 4 and 12, a 2-unit drag gives speed 8 and a 5-unit drag is capped
		/// at 12.
		/// </summary>
		void OnMouseButtonUp(Vector2 mousePosition) {
			isDragging = false;

			touchEndPosition = Camera.main.ScreenToWorldPoint (mousePosition);
			float velocity = Mathf.Min(Vector2.Distance(ballPosition, touchEndPosition) * velocityPerUnit, maxVelocity);
			Vector2 direction = (ballPosition - touchEndPosition).normalized * velocity;

			activeBall.rigidBody.angularVelocity = 0f;
			activeBall.rigidBody.velocity = direction;
			activeBall.rigidBody.isKinematic = false;

			ballsInPlay.Add(activeBall);

			activeBall.SetGlowState(false);
			activeBall = null;

			GameStateManager.Instance.OnBallThrown();
			trajecotryHelper.EndDrag();

			// Arcade needs lives above balls in flight, e.g. 3 lives with 1 in play gives 2 > 0.
			// After 0.1 s the ball spawns only if more than one life remains and the hand is still
			// empty.
			if (GameStateManager.livesLeft - ballsInPlay.Count > 0 || !GameStateManager.GAME_MODE_ARCADE) {
				if (isGameActive) {
					Extensions.DelayExecution (this, 0.1f, () => {
						// Spawn only if player has more lives to spare and the ball isn't in hand
						if (GameStateManager.livesLeft > 1 && !isDragging && activeBall == null) {
							SpawnBall();
						}
					});
				}
			}
		}

		/// <summary>
		/// Uses the same speed as a throw; Atan2 gives degrees from -180 to 180, so a drag down and
		/// right aims up and left, between 90 and 180, the range BallTrajectory clamps against
		/// netX.
		/// </summary>
		void OnDrag (Vector2 mousePosition) {
			touchEndPosition = Camera.main.ScreenToWorldPoint (mousePosition);
			float velocity = Mathf.Min(Vector2.Distance(ballPosition, touchEndPosition) * velocityPerUnit, maxVelocity);
			Vector2 direction = (ballPosition - touchEndPosition).normalized;

			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			trajecotryHelper.setTrajectoryPoints(direction * velocity, angle, velocity);
		}

		/// <summary>
		/// Takes a pooled ball, or creates one if the pool is empty, places it at a random point
		/// and makes it kinematic so it stays put until thrown.
		/// </summary>
		public void SpawnBall() {
			if (GameStateManager.GAME_MODE_ARCADE) {
				timeManager.ResumeTimer();
			}

			if (balls.Count == 0) {
				activeBall = Instantiate(ballPrefab);
				activeBall.Initialize(this, ballSprite);
			} else {
				activeBall = balls.Dequeue();
			}

			// The first three throws use the easier sub-rectangle: x from minPos to easyPos, y
			// from easyPos to maxPos. Later throws use the whole minPos to maxPos rectangle.
			if (GameStateManager.throwCount < 3) {
				ballPosition = new Vector2(Random.Range(minPos.position.x, easyPos.position.x), Random.Range(easyPos.position.y, maxPos.position.y));
			}
			else {
				ballPosition = new Vector2(Random.Range(minPos.position.x, maxPos.position.x), Random.Range(minPos.position.y, maxPos.position.y));
			}
			

			activeBall.rigidBody.position = ballPosition;
			activeBall.transform.position = ballPosition;
			activeBall.rigidBody.isKinematic = true;
			activeBall.SetGlowState(true);
			activeBall.gameObject.SetActive(true);
		}

		/// <summary>
		/// Resets the ball and queues it for a later SpawnBall.
		/// </summary>
		public void Recycle(Ball ball) {
			ball.Reset();
			balls.Enqueue(ball);
		}

		/// <summary>
		/// Stops input and hides the aim dots; TouchListener exits on its next frame.
		/// </summary>
		public void OnGameFinishedEvent() {
			isGameActive = false;
			isDragging = false;
			trajecotryHelper.EndDrag();
		}

		void OnStartTutorial() {
			StartCoroutine(StartTutorial());
		}

		/// <summary>
		/// Stopping all coroutines ends the looping StartTutorial and its hand and fade animations
		/// before EndTutorial runs; the button is disabled so it cannot fire again.
		/// </summary>
		void OnStopTutorial() {
			StopAllCoroutines();
			button.interactable = false;
			StartCoroutine(EndTutorial());
		}

		/// <summary>
		/// Scripted demo: it spawns a ball and fakes a press on it. It then moves the hand by
		/// offsets of 1.5 units while AnimateHand feeds OnDrag so the dots follow, and fakes a
		/// release to throw. It restarts itself after 3 s until OnStopTutorial stops it.
		/// </summary>
		IEnumerator StartTutorial() {
			yield return null;
			SpawnBall();
			tutorialHand.transform.position = activeBall.transform.position;
			float delta = 1.5f;

			Vector3 targetPosition = tutorialHand.transform.position;

            tutorialHand.SetActive(true);
			OnMouseButtonDown(Camera.main.WorldToScreenPoint(tutorialHand.transform.position));

			StartCoroutine(FadeCanvasGroup(tutorialText[0], 1, 2));
			yield return new WaitForSeconds(3);

			StartCoroutine(FadeCanvasGroup(tutorialText[1], 1, 2));

			targetPosition.x += delta;
			targetPosition.y -= delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1f));

			targetPosition.x -= delta;
			targetPosition.y += delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1f));

			targetPosition.x += delta;
			targetPosition.y -= delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1f));

			targetPosition.y += delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1.5f));

			targetPosition.x -= delta;
			targetPosition.y -= delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1.5f));

			StartCoroutine(FadeCanvasGroup(tutorialText[2], 1, 2));

			targetPosition.x += delta;
			targetPosition.y += delta;
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1.5f));


			targetPosition.y -= delta;
			StartCoroutine(FadeCanvasGroup(tutorialText[3], 1, 2));
			yield return StartCoroutine(AnimateHand(tutorialHand.transform.position, targetPosition, 1.5f));


			OnMouseButtonUp(Camera.main.WorldToScreenPoint(tutorialHand.transform.position));
            tutorialHand.SetActive(false);

			StartCoroutine(FadeCanvasGroup(tutorialText[0], 0, 2));
			StartCoroutine(FadeCanvasGroup(tutorialText[1], 0, 2));
			StartCoroutine(FadeCanvasGroup(tutorialText[2], 0, 2));
			yield return new WaitForSeconds(3);
			StartCoroutine(StartTutorial());
		}

		/// <summary>
		/// Vector3.Lerp clamps progress at 1, so the hand reaches endPosition and the loop ends;
		/// multiplier 1.5 takes about 0.67 s.
		/// </summary>
		IEnumerator AnimateHand(Vector3 startPosition, Vector3 endPosition, float multiplier) {
            float progress = 0;
            while (tutorialHand.transform.position != endPosition) {
                tutorialHand.transform.position = Vector3.Lerp(startPosition, endPosition, progress);
                OnDrag(Camera.main.WorldToScreenPoint(tutorialHand.transform.position));
                progress += Time.deltaTime * multiplier;
                yield return null;
            }
		}

		/// <summary>
		/// The group is activated first so a fade-in is visible; Mathf.Lerp clamps progress at 1 so
		/// the loop ends, e.g. multiplier 2 takes about half a second.
		/// </summary>
		IEnumerator FadeCanvasGroup(CanvasGroup group, float to, float multiplier) {
			float progress = 0;
			float from = group.alpha;

			if (!group.gameObject.activeSelf) {
				group.gameObject.SetActive(true);
			}

			yield return null;
	
			while (group.alpha != to) {
				group.alpha = Mathf.Lerp(from, to, progress);
				progress += Time.deltaTime * multiplier;
				yield return null;
			}

			// A group faded to 0 is hidden.
			if (group.alpha == 0) {
				group.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Waits only for the last text's fade, then clears help mode; StartGame then reads the
		/// saved tutorial flag, now false, and plays the ready animation.
		/// </summary>
		IEnumerator EndTutorial() {
            tutorialHand.SetActive(false);
			trajecotryHelper.EndDrag();
			isDragging = false;
			StartCoroutine(FadeCanvasGroup(tutorialText[0], 0, 2));
			StartCoroutine(FadeCanvasGroup(tutorialText[1], 0, 2));
			StartCoroutine(FadeCanvasGroup(tutorialText[2], 0, 2));
			yield return StartCoroutine(FadeCanvasGroup(tutorialText[3], 0, 2));
			GameStateManager.isInHelpMode = false;
			GameStateManager.Instance.StartGame();
		}
	}

}
