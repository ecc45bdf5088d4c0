/*
 * Draws a dotted preview of a throw by stepping a simple motion simulation from the drag start and
 * placing reusable dot objects along it. BallManager sets the start with StartDrag, calls
 * setTrajectoryPoints on each drag frame and hides the dots with EndDrag. The shown arc is cut
 * short, more so as the score rises.
 */
using UnityEngine;

namespace com.telvania {
	public class BallTrajectory : MonoBehaviour {
		public int maxTrajectoryPoints;
		public float timeDelta = 0.1f;
		[System.NonSerialized]
		public float netX = -10f;
		[System.NonSerialized]
		public float netY = 1.5f;
		private bool isDragging;
		private Vector2 ballPosition;
		private Vector2 touchEndPosition;

		public float velocityPerUnit;
		public float maxVelocity;

		private GameObject[] trajectoryPoints;
		public GameObject trajectoryPointPrefab;

		public void SetVelocity(float velocityPerUnit, float maxVelocity) {
			this.velocityPerUnit = velocityPerUnit;
			this.maxVelocity = maxVelocity;
		}

		public void StartDrag(Vector2 pos) {
			ballPosition = pos;
		}

		/// <summary>
		/// Dots are created lazily. The simulated acceleration starts as gravity minus a tenth of
		/// the launch velocity.
		/// </summary>
		public void setTrajectoryPoints(Vector2 pVelocity, float angle, float velocity) {
			Vector2 ballSize = new Vector2(0.1f, 0.1f);
			if (trajectoryPoints == null) {
				trajectoryPoints = new GameObject[maxTrajectoryPoints];
			}

			Vector2 gravity = Physics2D.gravity - pVelocity * 0.1f;

			Vector2 distance = Vector2.zero;

			Vector2 pos = ballPosition;

			float coefficient = GetRangeCoefficientX();

			// Limits how far dots reach: predicted range times the score coefficient, e.g. range
			// -10 with coefficient 0.75 stops dots 7.5 units left of the ball.
			float maxX = coefficient * GetHorizontalDistance(angle, velocity, gravity.y) + ballPosition.x;

			// Fast throws use a smaller time step, so their dots sit closer together.
			float timeDeltaRef = velocity > 10f ? 0.075f : timeDelta;

			// For "easy" throws, the dots will face towards hoop immediately, for worse throws, they will have an 'initial turn' effect.
			bool goingTowardsTargetFromStart = angle > 160 || angle < 20;

			GameObject currentPoint;

			bool foundAtLeastOnePointAboveHoop = false;

			for (int i = 0; i < maxTrajectoryPoints; i++) {

				if (trajectoryPoints[i] == null) {
					trajectoryPoints[i] = Instantiate(trajectoryPointPrefab);
				}

				currentPoint = trajectoryPoints[i];
				
				// Laws of physics
				distance += timeDeltaRef * (pVelocity + 0.5f * gravity * timeDeltaRef);
				pVelocity = pVelocity + gravity * timeDeltaRef;

				// Both branches make the vertical acceleration 0.1 times the vertical speed's
				// magnitude more downward than Physics2D.gravity.y.
				if (pVelocity.y < 0f) 
					gravity.y = Physics2D.gravity.y + 0.1f * pVelocity.y;
				else 
					gravity.y = Physics2D.gravity.y - 0.1f * pVelocity.y;

				pos = ballPosition + distance;

				// Below y -3 the dot is hidden; reaching a dot that is already hidden ends the
				// loop and leaves later dots as they were.
				if (pos.y < -3f) {
					if (currentPoint.activeSelf) {
						currentPoint.SetActive(false);					
					} 
					else {
						break;
					}
				}
				 
				else if (foundAtLeastOnePointAboveHoop && pos.y < netY) {
					currentPoint.SetActive(false);

					if (i > 5 && angle > 90 && angle < 180) {
						maxX = (pos.x - ballPosition.x) * coefficient + ballPosition.x;

						for (int j = i; j > 5; j--) {
							GameObject point = trajectoryPoints[j];
							if (point.transform.position.x < maxX) {
								point.SetActive(false);
							}
						}
					}					
				}
				else if (goingTowardsTargetFromStart || i <= 5 || (maxX < pos.x && pVelocity.x < 0 || maxX > pos.x && pVelocity.x > 0)) {
					if (pos.y < ballPosition.y && i > 15) {
						currentPoint.SetActive(false);
					}
					else {
						if (pos.y > netY) {
							foundAtLeastOnePointAboveHoop = true;
						}
						currentPoint.transform.position = pos;
						currentPoint.SetActive(true);
					}

				}
				else {
					currentPoint.SetActive(false);
				}
			}		
		}

		/// <summary>
		/// Shrinks the shown range as score rises: 1 below 5 points, down in bands to 0.1 at 100 or
		/// more; e.g. score 12 gives 0.75.
		/// </summary>
		float GetRangeCoefficientX() {
			
			if (GameStateManager.score < 5) {
				return 1;
			}
			if (GameStateManager.score < 10) {
				return 0.85f;
			}
			if (GameStateManager.score < 15) {
				return 0.75f;
			}
			if (GameStateManager.score < 20) {
				return 0.65f;
			}
			if (GameStateManager.score < 30) {
				return 0.55f;
			}
			if (GameStateManager.score < 40) {
				return 0.45f;
			}
			if (GameStateManager.score < 70) {
				return 0.3f;
			}
			if (GameStateManager.score < 100) {
				return 0.2f;
			}
			return 0.1f;
		}

		
		/// <summary>
		/// Range formula. E.g. v 10, angle 135, g -10 gives 100 times -1 over 10, which is -10. For
		/// angles between 90 and 180 the result is kept no further left than netX; with the ball at
		/// x 2 that floor is -12, so -10 stands.
		/// </summary>
		public float GetHorizontalDistance(float angle, float velocity, float gravity) {
			// (v^2)sin(2*θ)/-g 
			float horSpeed = velocity * velocity;
			float hDiff = horSpeed * Mathf.Sin(2 * angle * Mathf.Deg2Rad)/-gravity;

			if (angle > 90 && angle < 180) {
				hDiff = Mathf.Max(hDiff, netX - ballPosition.x);
			}

			return hDiff;
		}

		/// <summary>
		/// Hides dots from the first onward and stops at the first one already inactive.
		/// </summary>
		public void EndDrag() {
			if (trajectoryPoints != null) {
				for (int i = 0; i < maxTrajectoryPoints; i++) {
					if (trajectoryPoints[i].activeSelf) {
						trajectoryPoints[i].SetActive(false);
					}
					else {
						break;
					}
				}
			}
		}
	}
}
