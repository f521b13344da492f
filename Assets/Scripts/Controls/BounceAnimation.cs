/*
 * Makes its GameObject pulse with LeanTween scale tweens. After a random delay of 1 to 10 seconds
 * it shrinks to 0.9 and grows back to 1 in 0.25-second steps. Each tween's completion calls next,
 * which advances a small state machine to pick the following tween. stop cancels the running tween
 * and leaves the object at unit scale, and resume restarts the cycle through Start.
 */
using System;
using UnityEngine;

namespace Scripts.Controls
{
    public class BounceAnimation : MonoBehaviour
    {
        private enum ScaleType
        {
            ScaleUp,
            ScaleDown,
            Wait
        }

        /// <summary>
        /// State read by next to choose the following tween: in ScaleDown and Wait it tweens to
        /// 0.9, and in ScaleUp it tweens back to 1.
        /// </summary>
        private ScaleType scaleType;

        /// <summary>
        /// Counts next calls since the last Start; a ScaleUp step on a multiple of four moves to
        /// Wait.
        /// </summary>
        private int scaleCounter;

        private bool stopped;

        /// <summary>
        /// The current tween, kept so stop can cancel it by id.
        /// </summary>
        private LTDescr lt;

        private void Start()
        {
            this.scaleCounter = 0;
            this.scaleType = ScaleType.ScaleDown;
            this.lt = LeanTween.scale(base.gameObject, new Vector3(0.9f, 0.9f, 1f), 0.25f);
            this.lt.setDelay(UnityEngine.Random.Range(1f, 10f));
            this.lt.setOnComplete(new Action(this.next));
        }

        private void OnDestroy()
        {
            base.gameObject.transform.localScale = Vector3.one;
        }

        public void stop()
        {
            // Cancels only while a tween exists and still has a target transform. A cancel failure
            // is logged rather than thrown, so stop still sets the flag and resets the scale.
            if (this.lt != null && this.lt.trans != null)
            {
                try
                {
                    LeanTween.cancel(this.lt.id);
                }
                catch (Exception ex)
                {
                    Scripts.MyLibs.MyHelpers.WriteLog(ex.ToString());
                }
            }
            base.StopAllCoroutines();
            this.stopped = true;
            base.gameObject.transform.localScale = Vector3.one;
        }

        public void resume()
        {
            if (this.stopped)
            {
                this.stopped = false;
                this.Start();
            }
        }

        /// <summary>
        /// Trace from Start: calls 1 to 4 tween to 0.9, 1, 0.9 and 1, and call 4 (counter 4)
        /// switches to Wait. Call 5 tweens to 0.9 after a fresh random delay, so each pause is
        /// followed by two shrink-and-grow bounces. The stopped check handles a completion that
        /// still fires after stop.
        /// </summary>
        private void next()
        {
            if (this.stopped)
            {
                base.gameObject.transform.localScale = Vector3.one;
                return;
            }
            this.scaleCounter++;
            if (this.scaleType == ScaleType.ScaleDown)
            {
                this.scaleType = ScaleType.ScaleUp;
                this.lt = LeanTween.scale(base.gameObject, new Vector3(0.9f, 0.9f, 1f), 0.25f);
                this.lt.setOnComplete(new Action(this.next));
                return;
            }
            if (this.scaleType == ScaleType.ScaleUp)
            {
                if (this.scaleCounter % 4 == 0)
                {
                    this.scaleType = ScaleType.Wait;
                }
                else
                {
                    this.scaleType = ScaleType.ScaleDown;
                }
                this.lt = LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.25f);
                this.lt.setOnComplete(new Action(this.next));
                return;
            }
            if (this.scaleType == ScaleType.Wait)
            {
                this.scaleType = ScaleType.ScaleUp;
                this.lt = LeanTween.scale(base.gameObject, new Vector3(0.9f, 0.9f, 1f), 0.25f);
                this.lt.setDelay(UnityEngine.Random.Range(1f, 10f));
                this.lt.setOnComplete(new Action(this.next));
            }
        }
    }
}
