/*
 * Builds and owns the shared rendering setup for one guildian type, and attaches or re-targets
 * guildian components on GameObjects. The constructor loads the type's atlas texture, animation
 * set and bars mask from Resources and creates one atlas animation controller and one bars shader
 * controller. It then drives both controllers from the dispatcher's Updated event.
 * InitializeComponents adds components to a fresh GameObject and RepurposeComponents re-points an
 * existing view at this type. Both register the view's animation and bars view with this
 * instance's controllers, and Unregister removes them again.
 */
using System;

using UnityEngine;
using AnimatedTextureAtlas;
using UpdateDispatch;
using Inventory.Guildians;

namespace World.Zones.Guildians
{
    public class GuildianComponentInitializer
    {
        /// <summary>
        /// Suffix appended to the atlas resource name, so the initial atlas is always the one
        /// ending in 0.
        /// </summary>
        const int DEFAULT_ASCENSION_STATE = 0;
        public GuildianType GuildianType { get; private set; }
        readonly int animationFPS;
        UpdateDispatcher updateDispatcher;

        TexAtlasAnimationsController texAtlasAnimationsController;
        /// <summary>
        /// Filled once by setupAnimationData and handed to every animator this initializer sets up
        /// or repurposes.
        /// </summary>
        TexAtlasAnimationData[] atlasAnimations;
        GuildianBarsShaderController guildianBarsShaderController;

        public GuildianComponentInitializer(GuildianType guildianType, int animationFPS)
        {
            GuildianType = guildianType;
            this.animationFPS = animationFPS;

            updateDispatcher = DIFramework.AppContext.Instance.DependencyContainer.GetRegisteredInstance<UpdateDispatcher>();
            // Order matters: setupBarsShaderController reads the atlas controller's material, so
            // the atlas controller must exist first.
            setupAnimatedAtlasController();
            setupAnimationData();
            setupBarsShaderController();

            // From here on, every Updated event advances both controllers for all guildians
            // registered with this type.
            updateDispatcher.Updated += onupdated;
        }

        public void SetAtlasTexture(Texture2D texture2D)
        {
            // The controller's current material texture is the one being replaced.
            Texture2D previousTexture = texAtlasAnimationsController.AtlasMaterial3D.mainTexture as Texture2D;
            // Textures are compared by name, so assigning a texture with the same name as the
            // current one does nothing and unloads nothing.
            if (previousTexture.name == texture2D.name)
                return;
            texAtlasAnimationsController.AtlasMaterial3D.mainTexture = texture2D;
            // The replaced texture is released through Resources.UnloadAsset only after the
            // material points at the new one.
            Resources.UnloadAsset(previousTexture);
        }

        void onupdated()
        {
            texAtlasAnimationsController.Update();
            guildianBarsShaderController.Update();
        }

        void setupAnimatedAtlasController()
        {
            // For a type named T this builds "Guildians/T/TTexAtlas0".
            string texAtlasResourcePath = ("Guildians/"
                                           + GuildianType.ToString() + "/"
                                           + GuildianType.ToString() + "TexAtlas"
                                           + DEFAULT_ASCENSION_STATE)
                                           .ToString();
            Texture2D atlasTexture = Resources.Load<Texture2D>(texAtlasResourcePath);
            if (atlasTexture == null)
            {
                // A missing atlas fails construction outright rather than leaving a controller
                // without a texture.
                throw new Exception("GuildianComponentInitializer couldn't load texture atlas " + texAtlasResourcePath);
            }
            // Each type gets its own render queue offset from the type's enum value, e.g. a type
            // whose value is 3 gets 200 + 3 = 203.
            texAtlasAnimationsController = new TexAtlasAnimationsController(atlasTexture, animationFPS, GuildianZoneConstants.GUILDIAN_3D_SHADER_NAME, GuildianZoneConstants.GUILDIAN_RENDER_QUEUE_OFFSET_START + (int)GuildianType);

        }
        void setupAnimationData()
        {
            // For a type named T this builds "Guildians/T/TAnimSet".
            string animationSetPath = 
                (GuildianZoneConstants.GUILDIAN_ANIMATIONS_RESOURCE_PATH 
                                      + this.GuildianType.ToString() +"/"
                                      + GuildianType.ToString()
                                      + GuildianZoneConstants.GUILDIAN_ANIM_SET_RESOURCE_SUFFIX)
                                      .ToString();

            GuildianAnimationSet guildianAnimationSet = Resources.Load<GuildianAnimationSet>(animationSetPath);
            if (guildianAnimationSet == null)
                throw new Exception("GuildianComponentInitializer couldn't load animation set " + animationSetPath);
            // Each clip is named after its GuildianAnimation value and takes its start row and
            // frame count from the loaded set.
            TexAtlasAnimationData idleAnimationData = new TexAtlasAnimationData(GuildianAnimation.Idle.ToString(), //name
                guildianAnimationSet.IdleAnimationData.StartRow,
                guildianAnimationSet.IdleAnimationData.FrameCount);

            TexAtlasAnimationData walkAnimationData = new TexAtlasAnimationData(GuildianAnimation.Walk.ToString(), //name
                guildianAnimationSet.WalkAnimationData.StartRow,
                guildianAnimationSet.WalkAnimationData.FrameCount);

            TexAtlasAnimationData attackAnimationData = new TexAtlasAnimationData(GuildianAnimation.Attack.ToString(), //name
                guildianAnimationSet.AttackAnimationData.StartRow,
                guildianAnimationSet.AttackAnimationData.FrameCount);

            TexAtlasAnimationData exploreAnimationData = new TexAtlasAnimationData(GuildianAnimation.Explore.ToString(), //name
                guildianAnimationSet.ExploreAnimationData.StartRow,
                guildianAnimationSet.ExploreAnimationData.FrameCount);

            // The array order is Idle, Walk, Attack, Explore.
            atlasAnimations = new TexAtlasAnimationData[] { idleAnimationData, walkAnimationData, attackAnimationData, exploreAnimationData };
        }

        void setupBarsShaderController()
        {
            Texture2D barsMaskTexture = Resources.Load<Texture2D>(GuildianZoneConstants.GUILDIAN_BARS_TEXTURE_RESOURCE_FILEPATH);
            if (barsMaskTexture == null)
            {
                throw new Exception("GuildianComponentInitializer couldn't load bars mask texture: " + GuildianZoneConstants.GUILDIAN_BARS_TEXTURE_RESOURCE_FILEPATH);
            }
            // The bars controller works on the same material as the atlas controller.
            Material atlasMaterial = texAtlasAnimationsController.AtlasMaterial3D;
            guildianBarsShaderController = new GuildianBarsShaderController(atlasMaterial, barsMaskTexture);
        }

        public void InitializeComponents(GameObject gameObject)
        {
            // All three checks run before anything is added, so a GameObject that already has any
            // of these components is left unchanged.
            if (gameObject.GetComponent<GuildianAnimator>() != null)
                throw new System.Exception("GameObject already has a GuildianAnimator Component.");
            if (gameObject.GetComponent<TexAtlasAnimBase>() != null)
                throw new System.Exception("GameObject already uses Texture Atlased Animations.");
            if (gameObject.GetComponent<GuildianBarsShaderView>() != null)
                throw new System.Exception("GameObject already has a GuildianBarsShaderView");

            TexAtlasAnimMeshRenderer texAtlasAnimMeshRenderer = gameObject.AddComponent<TexAtlasAnimMeshRenderer>();
            GuildianAnimator guildianAnimator = gameObject.AddComponent<GuildianAnimator>();
               
            // The animator receives this type's clip list before it is registered, so the
            // controller sees it fully populated.
            guildianAnimator.TexAtlasAnimation.AddAnimations(atlasAnimations);

            texAtlasAnimationsController.RegisterTexAtlasAnim(guildianAnimator.TexAtlasAnimation);
            // Walk is played at once so a new guildian is animating from the start.
            guildianAnimator.PlayAnimation(GuildianAnimation.Walk); //Start looping an animation

            GuildianBarsShaderView guildianBarsShaderView = gameObject.AddComponent<GuildianBarsShaderView>();
            // Initial bar state: full health, empty and hidden progress.
            guildianBarsShaderView.NormalizedHealth = 1f;
            guildianBarsShaderView.NormalizedProgress = 0f;
            guildianBarsShaderView.IsProgressVisible = false;
            guildianBarsShaderController.RegisterBarsShaderView(guildianBarsShaderView);

            // The zone view is added last, and its GuildianType tags which initializer owns it;
            // Unregister and the factory both depend on that tag.
            GuildianZoneView guildianZoneView = gameObject.AddComponent<GuildianZoneView>();
            guildianZoneView.GuildianType = GuildianType;
        }

        public void RepurposeComponents(GuildianZoneView guildianWorldView)
        {
            // Clearing first keeps the previous type's clips from staying alongside this type's.
            guildianWorldView.GuildianAnimator.TexAtlasAnimation.ClearAnimations();
            guildianWorldView.GuildianAnimator.TexAtlasAnimation.AddAnimations(atlasAnimations);
            texAtlasAnimationsController.RegisterTexAtlasAnim(guildianWorldView.GuildianAnimator.TexAtlasAnimation);
            guildianBarsShaderController.RegisterBarsShaderView(guildianWorldView.GuildianBarsShaderView);
            guildianWorldView.GuildianBarsShaderView.NormalizedHealth = 1f;
            guildianWorldView.GuildianBarsShaderView.NormalizedProgress = 0f;
            guildianWorldView.GuildianBarsShaderView.IsProgressVisible = false;
            // Setting the type last lets the caller unregister from the old type's initializer
            // beforehand, since Unregister checks this value.
            guildianWorldView.GuildianType = GuildianType;
        }

        public void Unregister(GuildianZoneView guildianWorldView)
        {
            // Only views tagged with this type may be unregistered here.
            if (guildianWorldView.GuildianType != this.GuildianType)
            {
                throw new Exception("Can't unregister guildian animator of type " + guildianWorldView.GuildianType + ". Expected " + this.GuildianType);
            }
            texAtlasAnimationsController.UnregisterTexAtlasAnim(guildianWorldView.GuildianAnimator.TexAtlasAnimation);
            guildianBarsShaderController.UnregisterBarsShaderView(guildianWorldView.GuildianBarsShaderView);
        }
    }
}
