/*
 * Runs a timed bomb. On enable it hides each marker sprite with no layer-8 surface under it,
 * resets its fuse and animator, and starts a coroutine that sets exploded once elapsedTime reaches
 * explosionTime, speeding the animator over the last two seconds. Update accumulates scaled time,
 * and LateUpdate fades the markers in over the first half of the fuse. The space variant also
 * lights four timer planes one per second and then blinks them. Audio pauses on the Paused state
 * and resumes after returning to InGame once time scale is nonzero.
 */
namespace BusRush.MiniGame {
	using System;
	using System.Collections;
	using System.Collections.Generic;
    using UnityEngine;

	public class BombController : MonoBehaviour {
		public int x;
		public int y;
		
        float elapsedTime;
		public float explosionTime;
		
        public bool exploded;
        
        Animator animator;

		[SerializeField]
		Transform[] spriteTransforms;
		SpriteRenderer[] spriteRenderers;
		public bool space;

        AudioSource audioSource;

        void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            audioSource = GetComponent<AudioSource>();
            // The handler is added in Awake and removed in OnDestroy rather than per enable, so a
            // disabled bomb still receives state changes.
            GameStateManager.GameStateChanged += OnGameStateChanged;
        }

        void OnDestroy()
        {
            GameStateManager.GameStateChanged -= OnGameStateChanged;
        }

        IEnumerator WaitForTimeScale(Action callback)
        {
            // Unpausing waits, polling once per frame, until Time.timeScale is nonzero, so audio
            // resumes together with game time rather than on the state change itself.
            while(Time.timeScale == 0)
            {
                yield return null;
            }

            if(callback != null)
                callback();
        }

        private void OnGameStateChanged(GameState prevState, GameState newState, Action nope = null)
        {
            if(newState == GameState.Paused)
            {
                if (audioSource != null)
                {
                    audioSource.Pause();
                }
            }
            else if(newState == GameState.InGame)
            {
                if (audioSource != null)
                {
                    StartCoroutine(WaitForTimeScale(delegate
                    {
                        audioSource.UnPause();
                    }));
                    
                }
            }
        }

        void OnEnable()
        {
			exploded = false;
			
            spriteRenderers = new SpriteRenderer[spriteTransforms.Length];
            int i = 0;
			foreach (Transform spriteTransform in spriteTransforms) {
				SpriteRenderer sprite = spriteTransform.GetComponent<SpriteRenderer>();
				RaycastHit hit;
				// A marker is shown only when a 6-unit ray cast down from 5 units above it hits
				// layer 8, that is, a surface no more than 1 unit below the marker.
				spriteTransform.gameObject.SetActive( Physics.Raycast(spriteTransform.position + Vector3.up * 5, Vector3.down, out hit, 6, 1 << 8));
				// Renderers of hidden markers are kept too, so LateUpdate keeps setting their
				// alpha.
				spriteRenderers[i++] = sprite;
			}

            animator.enabled = true;
            // Animator speed steps with the time left: 0.5 here, then 1.5 from 2 to 1 seconds
            // left, then 2.5 for the final second. With explosionTime 3, the steps come at 1 and 2
            // seconds.
            animator.speed = 0.5f;

            elapsedTime = 0;

            StartCoroutine(UpdateBomb());

            if (space)
            {
                StartCoroutine(UpdateSpaceBomb());
            }
        }

        void OnDisable(){
            // Stopping the coroutines here and restarting them in OnEnable lets a reused bomb
            // start its fuse again from zero.
            StopAllCoroutines();
            animator.enabled = false;
        }

        IEnumerator UpdateSpaceBomb()
        {
            GameObject[] timerPlanes = new GameObject[4];

            Transform[] timerComponents = GetComponentsInChildren<Transform>(true);

            foreach (Transform timerComponent in timerComponents)
            {
                if (timerComponent.name.Equals("timer1"))
                {
                    timerPlanes[0] = timerComponent.gameObject;
                }
                else if (timerComponent.name.Equals("timer2"))
                {
                    timerPlanes[1] = timerComponent.gameObject;
                }
                else if (timerComponent.name.Equals("timer3"))
                {
                    timerPlanes[2] = timerComponent.gameObject;
                }
                else if (timerComponent.name.Equals("timer4"))
                {
                    timerPlanes[3] = timerComponent.gameObject;
                }
            }

            // Planes light one per second, with all four on after 4 seconds, and then blink every
            // 0.1 seconds; toggle starts false, so the first blink turns all four off.
            yield return new WaitForSeconds(1);
            timerPlanes[0].SetActive(true);

            yield return new WaitForSeconds(1);
            timerPlanes[1].SetActive(true);

            yield return new WaitForSeconds(1);
            timerPlanes[2].SetActive(true);

            yield return new WaitForSeconds(1);
            timerPlanes[3].SetActive(true);

            bool toggle = false;
            while (!exploded && isActiveAndEnabled)
            {
                yield return new WaitForSeconds(.1f);
                timerPlanes[0].SetActive(toggle);
                timerPlanes[1].SetActive(toggle);
                timerPlanes[2].SetActive(toggle);
                timerPlanes[3].SetActive(toggle);
                toggle = !toggle;
            }
        }

        IEnumerator UpdateBomb()
        {
            yield return null;

            while (!exploded && isActiveAndEnabled)
            {
                yield return null;

                if (elapsedTime >= explosionTime)
                {
                    // Once exploded is set, the loop exits; within this class only OnEnable clears
                    // it.
                    exploded = true;
                }
                else if (explosionTime - elapsedTime < 2 && explosionTime - elapsedTime >= 1)
                {
                    if (animator.speed != 1.5f)
                    {
                        animator.speed = 1.5f;
                    }
                }
                else if (explosionTime - elapsedTime < 1)
                {
                    if (animator.speed != 2.5f)
                    {
                        animator.speed = 2.5f;
                    }
                }
            }
        }

        void Update()
        {
            // Scaled delta time, so the fuse halts while Time.timeScale is 0.
            elapsedTime += Time.deltaTime;
        }

		void LateUpdate() {
			foreach (SpriteRenderer sprite in spriteRenderers) {
				Color newColor = sprite.color;
                // This sets the alpha from the elapsed fraction each frame. The factor stays 0 at
                // the start and is capped at 1 from half
                // of explosionTime onward.
                newColor.a = Mathf.Lerp(0, 1,(elapsedTime/explosionTime)*2f);
				sprite.color = newColor;
			}
		}
    }
}
