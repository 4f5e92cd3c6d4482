/*
 * Drives a guildian's texture-atlas animation component. PlayAnimation looks up clips by the name
 * of the GuildianAnimation value and ignores a request for the clip already playing. The three
 * Orient methods set Flipped from the x difference between the guildian and a target, measured in
 * local space, in world space, or between two given points.
 */
using AnimatedTextureAtlas;
using UnityEngine;

namespace World.Zones.Guildians
{
    public class GuildianAnimator : MonoBehaviour
    {
        public TexAtlasAnimBase TexAtlasAnimation
        {
            get
            {
                if (_atlasAnimation == null)
                {
                    _atlasAnimation = GetComponent<TexAtlasAnimBase>();
                }
                return _atlasAnimation;
            }
        }

        private TexAtlasAnimBase _atlasAnimation;
        private Transform transformRef;
        private GuildianAnimation currentAnimation;

        private void Awake()
        {
            transformRef = GetComponent<Transform>();
        }

        public void PlayAnimation(GuildianAnimation animation)
        {
            if (animation == currentAnimation)
                return;
            
            currentAnimation = animation;

            // Clip names on the atlas animation must match the enum member names exactly.
            string animationName = animation.ToString();
            TexAtlasAnimation.PlayAnimationByName(animationName);
        }

        public void OrientXAxisLocal(Vector3 localDestination)
        {
            float xDiff = localDestination.x - transformRef.localPosition.x;
            // Flipped is true when the target is at or to the right of the guildian, so an equal x
            // counts as flipped.
            TexAtlasAnimation.Flipped = xDiff >= 0;
        }

        public void OrientToWorldDestination(Vector3 worldDestination)
        {
            float xDiff = worldDestination.x - transformRef.position.x;
            TexAtlasAnimation.Flipped = xDiff >= 0;
        }

        public void OrientFromMovement(Vector3 start, Vector3 end)
        {
            float xDiff = end.x - start.x;
            TexAtlasAnimation.Flipped = xDiff >= 0;
        }
    }
}
