/*
 * A UI Image version of the animated atlas view. It applies the atlas material and an unpacked
 * sprite to the Image, and carries its lookup slot index in the rect transform's z position
 * instead of in mesh data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AnimatedTextureAtlas {
	[RequireComponent( typeof( UnityEngine.UI.Image ) )]
	public class TexAtlasAnimImage : TexAtlasAnimBase {
		private Image image;

		public Image Image {
			get {
				if( image == null ) {
					image = GetComponent<Image>();
				}
				return image;
			}
		}
		public override void OnDestroy() {
			base.OnDestroy();

			// This uses the cached field, so nothing is reset if the Image property was never
			// read.
			if( image != null ) {
				image.material = null;
				image.overrideSprite = null;
			}
		}

		public void SetMaterialAndSprite( Material atlasMaterial, Sprite atlasSprite ) {
			if( atlasMaterial.shader == null ) {
				throw new Exception( "Specified material missing shader." );
			}
			if( atlasSprite.packed == true ) {
				throw new Exception( "Specified atlas sprite can't be tightly packed." );
			}

			Image.material = atlasMaterial;
			Image.overrideSprite = atlasSprite;

		}

		public override void SetLookupIndex( int index, int lookUpTextureDimension ) {
			textureLookupIndex = index;

			Vector3 anchoredPosition3D = Image.rectTransform.anchoredPosition3D;
			anchoredPosition3D.z = index;
			Image.rectTransform.anchoredPosition3D = anchoredPosition3D;
		}
	}
}
