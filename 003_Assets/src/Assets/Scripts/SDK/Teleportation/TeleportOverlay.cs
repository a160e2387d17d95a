/*
 * Drives a full-screen fade overlay through an animator's FadeIn and FadeOut triggers and a canvas
 * that is shown only around a fade. A private fading flag is set by FadeIn and cleared once
 * FadeOut's duration elapses. It blocks overlapping fade-ins and keeps the canvas from being
 * hidden mid-fade. Callback variants wait in coroutines before running their action, and the
 * public debug booleans start a fade from the Inspector during play.
 */
using System.Collections;
using UnityEngine;

namespace Quarevo.SDK
{
    public class CameraFadeScript : MonoBehaviour
    {
        [SerializeField]
        private Animator m_cameraFadeAnimator;
        [SerializeField]
        private GameObject m_canvasObject;

        public bool m_debugFadeIn;
        public bool m_debugFadeOut;
        public bool m_debugFadeInOut;
        private bool m_isFading = false;

        void Start()
        {
            m_canvasObject.SetActive(false); // disable canvas overlay
        }

        /// <summary>
        /// Play FadeIn animation.
        /// Screen fade to black.
        /// </summary>
        /// <param name="pDuration">duration of zero will not play the animation</param>
        public void FadeIn(float pDuration)
        {
            if(!m_isFading)
            {
                m_canvasObject.SetActive(true);

                m_isFading = true;

                // Animator speed is the inverse of the duration, so 2 seconds gives speed 0.5.
                // Durations below 0.1, zero included, are clamped, so 0 plays at speed 10.
                m_cameraFadeAnimator.speed = 1 / Mathf.Max(pDuration, .1f);
                m_cameraFadeAnimator.SetTrigger("FadeIn");
            }
        }

        public void FadeInCallback(float pDuration, System.Action pCallback)
        {
            FadeIn(pDuration);
            // The wait uses the raw pDuration and runs even when FadeIn was ignored because a fade
            // was already running, so the callback still fires.
            StartCoroutine(WaitAndExecuteAction(pDuration, pCallback));
        }

        /// <summary>
        /// Play FadeOut animation.
        /// Remove fade, and display rooms again.
        /// </summary>
        /// <param name="pDuration">duration of zero will not play the animation</param>
        public void FadeOut(float pDuration)
        {
            m_canvasObject.SetActive(true);

            m_cameraFadeAnimator.speed = 1 / Mathf.Max(pDuration, .1f);
            m_cameraFadeAnimator.SetTrigger("FadeOut");

            // m_isFading stays set until the fade-out duration has passed, and any FadeIn called
            // before then is ignored.
            StartCoroutine(WaitAndExecuteAction(pDuration, () => { m_isFading = false; }));
            // The canvas is hidden one second after the fade-out ends, and only if no new fade
            // began in between.
            StartCoroutine(DisableCanvas(pDuration + 1));
        }

        public void FadeInThenOut(float pFadeInDuration, float pStayBlackDuration, float pFadeOutDuration)
        {
            // The screen is fully clear after fade-in plus hold plus fade-out, for example 1 + 3 +
            // 1 = 5 seconds.
            FadeInCallback(pFadeInDuration, () => {
                StartCoroutine(WaitAndExecuteAction(pStayBlackDuration, () => { FadeOut(pFadeOutDuration); }));
            });
        }

        public void FadeInThenOutCallback(float pFadeInDuration, float pStayBlackDuration, float pFadeOutDuration, System.Action pCallback)
        {
            FadeInCallback(pFadeInDuration, () => {

                // The callback runs at the moment the screen is fully black, before the hold
                // starts.
                pCallback.Invoke();
                StartCoroutine(WaitAndExecuteAction(pStayBlackDuration, () => { FadeOut(pFadeOutDuration); }));

            });
        }

        private IEnumerator DisableCanvas(float pWaitTime)
        {
            yield return new WaitForSeconds(pWaitTime);

            if(!m_isFading)
                m_canvasObject.SetActive(false);
        }

        void Update() 
        {
            // Each flag is reset before use, so ticking it once in the Inspector triggers exactly
            // one fade.
            if (m_debugFadeIn)
            {
                m_debugFadeIn = false;
                FadeIn(2);
            }
            if (m_debugFadeOut)
            {
                m_debugFadeOut = false;
                FadeOut(2);
            }
            if (m_debugFadeInOut)
            {
                m_debugFadeInOut = false;
                FadeInThenOutCallback(1, 3, 1, () => { Debug.Log("OMG THE FADE IS HAPPENING !"); });
            }
        }

        private IEnumerator WaitAndExecuteAction(float pWaitTime, System.Action pCallback)
        {
            yield return new WaitForSeconds(pWaitTime);

            pCallback.Invoke();
        }

    }
}
