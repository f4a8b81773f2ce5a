/*
 * Drives the stage visuals: models are revealed row by row as their black skeleton overlays fade
 * out, and the stair sprites are either tinted a state color or swept by a moving highlight.
 * PrepareForGame resets everything. StartStairAnimation runs an endless highlight coroutine, which
 * SetBriefcaseChoosingState and GameEnded stop, killing its tweens before they recolor the stairs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DealOrNoDeal {
    public class EnvironmentAnimations : MonoBehaviour {
        /// <summary>
        /// animateModels indexes models and modelsBlackSkeleton together and reads indices 0 to 25,
        /// so each array needs at least 26 entries.
        /// </summary>
        [SerializeField] Transform[] models;
        [SerializeField] SpriteRenderer[] modelsBlackSkeleton;
        [SerializeField] SpriteRenderer[] stairs;

        [SerializeField] float modelAnimationInterval;
        [SerializeField] float stairHighlightInterval;
        /// <summary>
        /// Width of the moving stair highlight; animateStairs reads stairs[stairs.Length - j] for j
        /// up to this value, so it must not exceed the stair count.
        /// </summary>
        [SerializeField] int stairHighlightCount;

        [SerializeField] float highlightAlpha;
        [SerializeField] Color defaultColor;
        [SerializeField] Color briefcaseChoosingColor;
        [SerializeField] Color disappointmentColor;

        Coroutine stairsAnimationCoroutine;

        List<Tween> tweens = new List<Tween>();

        void OnDisable() {
            if (stairsAnimationCoroutine != null) {
                StopCoroutine(stairsAnimationCoroutine);
                stairsAnimationCoroutine = null;
            }
        }

        public void PrepareForGame() {
            disableModels();

            // Restores full skeleton opacity so that the next animateModels can fade the skeletons
            // from 1 down to 0 again.
            setDefaultModelSkeletonAlpha();
            changeStairsColor(defaultColor);
        }

        public void AnimateModels() {
            StartCoroutine(animateModels());
        }

        public void StartStairAnimation() {
            changeStairsColor(defaultColor);
            stairsAnimationCoroutine = StartCoroutine(animateStairs());
        }

        public void SetBriefcaseChoosingState() {
            // Stopping comes before recoloring because a still-running DOFade would keep
            // overwriting the alpha that changeStairsColor sets.
            stopStairsAnimation();
            changeStairsColor(briefcaseChoosingColor);
        }

        public void Disappointment() {
            changeStairsColor(disappointmentColor);
        }

        public void GameEnded(bool isWon) {
            stopStairsAnimation();

            if (isWon) {
                changeStairsColor(briefcaseChoosingColor);
            } else {
                changeStairsColor(disappointmentColor);
            }
        }

        void disableModels() {
            foreach (var model in models) {
                model.gameObject.SetActive(false);
            }
        }

        void setDefaultModelSkeletonAlpha() {
            foreach (var modelSkeleton in modelsBlackSkeleton) {
                var color = modelSkeleton.color;
                color.a = 1.0f;
                modelSkeleton.color = color;
            }
        }

        IEnumerator animateModels() {
            var modelRowCount = 4;
            var modelCountInRow = 6;

            var firstModelIndex = 0;
            var lastModelIndex = 0;
            
            for (var i = 0; i < modelRowCount; i++) {
                firstModelIndex = lastModelIndex; 
                // Rows alternate between 6 and 7 models: i=0 adds 6 (0–5), i=1 adds 7 (6–12), i=2
                // adds 6 (13–18) and i=3 adds 7 (19–25).
                lastModelIndex += modelCountInRow + ((i + 1) % 2 == 1 ? 0 : 1);
                
                for (var j = firstModelIndex; j < lastModelIndex; j++) {
                    models[j].gameObject.SetActive(true);
                    modelsBlackSkeleton[j].DOFade(0, 0.2f);
                }
                
                yield return new WaitForSeconds(modelAnimationInterval);
            }
        }

        IEnumerator animateStairs() {
            var count = 1;

            for (;;) {
                // The lit window covers stairs start to count-1 and is at most stairHighlightCount
                // long; with a width of 3 and count=5, stairs 2–4 are lit and stair 1 fades back.
                var start = Mathf.Clamp(count - stairHighlightCount, 0, count);

                for (var i = start; i < count; i++) {
                    tweens.Add(stairs[i].DOFade(highlightAlpha, stairHighlightInterval));
                }

                if (start - 1 >= 0) {
                    tweens.Add(stairs[start - 1].DOFade(defaultColor.a, stairHighlightInterval));
                }

                yield return new WaitForSeconds(stairHighlightInterval);

                // Past the last stair, the trailing lit stairs fade out one per interval. Count
                // then resets to 0, so the next pass lights nothing and waits one interval before
                // restarting at stair 0.
                if (++count > stairs.Length) {
                    for (var j = stairHighlightCount; j > 0; j--) {
                        tweens.Add(stairs[stairs.Length - j].DOFade(defaultColor.a, stairHighlightInterval));
                        yield return new WaitForSeconds(stairHighlightInterval);
                    }

                    count = 0;
                }
                // Only the current step's tweens stay listed, so stopTweens kills just the fades
                // that may still be running.
                tweens.Clear();
            }
        }

        void changeStairsColor(Color newColor) {
            foreach (var stair in stairs) {
                stair.color = newColor;
            }
        }
        
        void stopStairsAnimation() {
            if (stairsAnimationCoroutine != null) {
                StopCoroutine(stairsAnimationCoroutine);
                stopTweens();
            }
        }

        void stopTweens() {
            foreach (var tween in tweens) {
                if (tween == null) continue;
                
                tween.Kill();
            }
            
            tweens.Clear();
        }
    }
}
