/*
 * Moves a transform in a straight line from a start to an end position over a slightly shortened
 * duration, driven by one Update call per frame. Set configures a run, optionally resuming
 * part-way along the path. Update advances the run by elapsed seconds and reports completion, and
 * ForceCompletion snaps to the end. A new tween starts in the completed state, so Update does
 * nothing until Set is called.
 */
using UnityEngine;

namespace World.Zones.Guildians.Movement
{
    public class GuildianMovementTween
    {
        public bool Completed { get; private set; }
        /// <summary>
        /// Every duration given to Set is scaled by this factor, so the move ends early. For
        /// example, 2 s becomes 1.9 s.
        /// </summary>
        private const float MOVEMENT_DURATION_RATIO = .95f;

        private Vector3 start;
        private Vector3 end;
        private Vector3 delta;
        private float durationSec;
        private Transform transform;

        private float timeElapsedSec;
        /// <summary>
        /// Cached 1/durationSec, so Update multiplies instead of dividing.
        /// </summary>
        private float durationRecip;

        public GuildianMovementTween(Transform guildianTransform)
        {
            transform = guildianTransform;
            Completed = true;
        }

        public void Set(Vector3 start, Vector3 end, float durationSec, float elapsedRatio)
        {
            // elapsedRatio is the share of the path already covered. For example, start (0,0,0),
            // end (10,0,0) and ratio 0.4 give start (4,0,0) and delta (6,0,0). The remaining path
            // then takes the full scaled duration.
            delta = end - start;
            this.end = end;
            this.start = start + (delta * elapsedRatio);
            delta *= (1f - elapsedRatio);
            this.durationSec = durationSec * MOVEMENT_DURATION_RATIO;
            timeElapsedSec = 0f;
            // With a zero duration the reciprocal is infinite, but Update still finishes on its
            // first call because timeElapsedSec >= durationSec selects ratio 1.
            durationRecip = 1f / this.durationSec;
            Completed = false;
        }

        public bool Update(float deltaTime)
        {
            if (!Completed)
            {
                timeElapsedSec += deltaTime;
                // Clamps to exactly 1 once elapsed time reaches the duration, so the equality test
                // below holds and the last position is exactly start + delta.
                float ratio = timeElapsedSec >= durationSec ? 1 : (timeElapsedSec * durationRecip);

                if (ratio == 1)
                    Completed = true;

                transform.position = start + (delta * ratio);
            }

            return Completed;
        }
        
        public void ForceCompletion()
        {
            // A tween that has already completed leaves the transform where it is.
            if (!Completed)
            {
                Completed = true;
                transform.position = end;
            }
        }
    }
}
