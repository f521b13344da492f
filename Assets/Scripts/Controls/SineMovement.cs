/*
 * Moves the object sideways at a constant speed while it bobs up and down on a sine wave, wrapping
 * x back to the other side at a limit. Start randomizes the speeds, the amplitude and the starting
 * phase, and Update advances the phase every frame.
 */
using UnityEngine;

namespace Scripts.Controls
{
    public class SineMovement : MonoBehaviour
    {
        private float startHeight;
        private float maxX = 7f;
        private float maxUpAndDown = 6f;
        private float speedX = 2f;
        private float minSpeedX = 0.2f;
        private float speedY = 13f;
        private readonly float minSpeedY = 0.2f;
        private float angle = -90f;
        /// <summary>
        /// Equals π/180 and converts the angle, which is kept in degrees, to radians for Mathf.Sin.
        /// </summary>
        private readonly float toDegrees = 0.017453292f;

        void Start()
        {
            if (this.speedX < 0)
            {
                this.maxX *= -1;
                this.minSpeedX *= -1;
            }

            // The wave's lowest point is 2 units below the starting y.
            this.startHeight = this.transform.localPosition.y - 2f;

            this.speedX = Random.Range(this.minSpeedX, this.speedX);
            this.speedY = Random.Range(this.minSpeedY, this.speedY);
            this.maxUpAndDown = Random.Range(1f, 2f);
            // A random starting phase keeps several instances from bobbing in step.
            this.angle = Random.Range(-90, 270f);
        }

        void Update()
        {
            // speedY is measured in degrees per second. Subtracting 360 past 270 keeps the angle
            // within -90 to 270.
            this.angle += this.speedY * Time.deltaTime;

            if (this.angle > 270f)
            {
                this.angle -= 360f;
            }

            var result = this.transform.localPosition;

            // y runs from startHeight to startHeight + maxUpAndDown. At -90° the sine is -1,
            // giving startHeight; at 90° it is 1, giving the full amplitude.
            result.y = this.startHeight + (this.maxUpAndDown * (1f + Mathf.Sin(this.angle * this.toDegrees)) / 2f);
            result.x += this.speedX * Time.deltaTime;

            if (this.speedX > 0)
            {
                // When moving right and reaching maxX (7), the object jumps to -7 and moves across
                // again.
                if (result.x >= this.maxX)
                {
                    result.x = -this.maxX;
                }
            }
            else
            {
                if (result.x <= this.maxX)
                {
                    result.x = -this.maxX;
                }
            }

            this.transform.localPosition = result;
        }
    }
}
