/*
 * String names for the blob shadow geometry resource, the layer, the resource folder and the
 * shader list resource.
 */
namespace ZENDARIX.BlobShadows
{
	public class BlobShadowConstants
	{
		public const string SHADOW_GEO = "ShadowGeo";
		public const string BLOB_SHADOW_LAYER_NAME = "BlobShadows";
		public const string BLOB_SHADOW_RESOURCE_FOLDER = "BlobShadows";
		public const string BLOB_SHADER_LIST_RESOURCE = "BlobShadowShaders";
	}
}
