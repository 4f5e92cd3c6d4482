using Inventory.Guildians;
using UnityEngine;
using World.Zones.Guildhalls;

namespace World.Commands
{
    /// <summary>
    /// Changes out the mesh for the given GuildhallZoneView, loaded from the Resources folder.
    /// 
    /// If the GuildianType is All, the shared material of the loaded mesh is used.
    /// 
    /// Otherwise, a new instance of that material is applied and the shine is set from the gilding state.
    /// </summary>
    public class SetGuildhallMeshCMD
    {
        #region Constructor

        public SetGuildhallMeshCMD(GuildhallZoneView guildhallZoneView, GuildhallModel guildhallModel, GuildianType guildianType)
        {
            this.guildhallZoneView = guildhallZoneView;
            this.guildhallModel = guildhallModel;
            this.guildianType = guildianType;
        }

        #endregion

        #region Public

        public void Execute()
        {
            string guildhallMeshResourcePath = "Guildhalls/fbx/"+guildianType.ToString()+"_fbx";
            
            MeshRenderer guildhallMeshRenderer = Resources.Load<MeshRenderer>(guildhallMeshResourcePath);
            if (guildhallMeshRenderer == null)
            {
                Debug.LogWarning("Couldn't find guildhall mesh at path: " + guildhallMeshResourcePath + ". Ignoring.");
                return;
            }
            
            MeshFilter guildhallMeshFilter = guildhallMeshRenderer.gameObject.GetComponent<MeshFilter>();

            // Destroys the previously instanced material so that repeated swaps do not leak
            // material copies.
            if (guildhallZoneView.MeshFilter.sharedMesh != null && guildhallZoneView.MeshRenderer.material != null)
            {
                GameObject.Destroy(guildhallZoneView.MeshRenderer.material);
                guildhallZoneView.MeshRenderer.material = null;
            }
            guildhallZoneView.MeshFilter.sharedMesh = guildhallMeshFilter.sharedMesh;
            
            // The All type keeps the shared material, so changing it affects every user of that
            // asset.
            if (guildianType == GuildianType.All)
            { 
                // Just use the mesh + shared material.
                guildhallZoneView.MeshRenderer.sharedMaterial = guildhallMeshRenderer.sharedMaterial;
            }
            else
            {
                // Apply the default material to a new instance.
                guildhallZoneView.MeshRenderer.material = new Material(guildhallMeshRenderer.sharedMaterial);
                // Shine needs its own material instance, since setting it on the shared one would
                // change all guildhalls.
                guildhallZoneView.SetShine(guildhallModel.HasUnlockedGilding);
            }

            // Completion is signalled even on the shared-material path.
            guildhallZoneView.SetMeshComplete();
        }

        #endregion

        #region Private
        
        private GuildhallZoneView guildhallZoneView;
        private GuildhallModel guildhallModel;
        private GuildianType guildianType;

        #endregion
    }
}
