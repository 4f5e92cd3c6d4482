/*
 * Constant file extensions for mesh, texture and material assets, plus a mesh name suffix.
 */
namespace AssetManagement
{
	public class AssetConstants
	{
		public const string MESH_FILE_EXTENSION = ".fbx";
		public const string MESH_FILE_SUFFIX = "_fbx";
		public const string TEX_FILE_EXTENSION = ".png";
		public const string MAT_FILE_EXTENSION = ".mat";
	}
}
