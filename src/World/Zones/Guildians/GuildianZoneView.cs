/*
 * Component marking a GameObject as a guildian in a zone and giving access to its sibling
 * components. Most accessors look their component up on first use and cache it, and the movement
 * tween is created lazily around this transform. GuildianType stays All until an initializer sets
 * the real type.
 */
using UnityEngine;
using Inventory.Guildians;
using World.Zones.Guildians.Movement;
using ZENDARIX.BlobShadows;

namespace World.Zones.Guildians
{
    public class GuildianZoneView : MonoBehaviour
    {
        public GuildianType GuildianType = GuildianType.All;

        /// <summary>
        /// Created on first access to MovementTween and reused afterwards.
        /// </summary>
        GuildianMovementTween movementTween;

        GuildianAnimator _guildianAnimator;
        GuildianBarsShaderView _guildianBarShaderView;
        Transform _transformRef;
        /// <summary>
        /// Set once the RectTransform check has run, so IsUGUIBased checks only once.
        /// </summary>
        bool uguiChecked = false;
        bool _isUGUIBased = false;
        BlobShadowCaster _blobShadowCaster;

        public GuildianMovementTween MovementTween
        {
            get
            {
                if (movementTween == null)
                {
                    movementTween = new GuildianMovementTween(transform);
                }
                return movementTween;
            }
        }

        public GuildianAnimator GuildianAnimator
        {
            get
            {
                if (_guildianAnimator == null)
                {
                    // Cached only once found; while the component is absent the lookup repeats on
                    // each access.
                    _guildianAnimator = GetComponent<GuildianAnimator>();
                }
                return _guildianAnimator;
            }
        }
        public GuildianBarsShaderView GuildianBarsShaderView
        {
            get
            {
                if (_guildianBarShaderView == null)
                {
                    _guildianBarShaderView = GetComponent<GuildianBarsShaderView>();
                }
                return _guildianBarShaderView;
            }
        }
        public Transform TransformRef
        {
            get
            {
                if (_transformRef == null)
                {
                    _transformRef = transform;
                }
                return _transformRef;
            }
        }

        public bool IsUGUIBased
        {
            get
            {
                if (!uguiChecked)
                {
                    // A RectTransform on the object is what makes it count as UI-based.
                    _isUGUIBased = GetComponent<RectTransform>() != null;
                    uguiChecked = true;
                }
                return _isUGUIBased;
            }
        }

        public BlobShadowCaster BlobShadowCaster
        {
            get
            {
                // UI-based guildians never expose a shadow caster, even if one is attached.
                if (IsUGUIBased)
                    return null;
                if (_blobShadowCaster == null)
                {
                    _blobShadowCaster = GetComponent<BlobShadowCaster>();
                }
                return _blobShadowCaster;
            }
        }
    }
}
