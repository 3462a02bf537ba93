/*
 * Fills in a UISprite's atlas by name when it starts. It first asks ResourceManager for an already
 * loaded atlas; if there is none, it loads the bundle holding it and asks again. A sprite that
 * already has an atlas is left as is, and if no bundle name is found the atlas stays null.
 */
using System.Collections;
using UnityEngine;

public class SpriteLoader : MonoBehaviour
{
	public string atlasName;
	public UISprite sprite;
	private IEnumerator Start()
	{
		if (this.sprite == null)
		{
			this.sprite = base.GetComponent<UISprite>();
		}
		if (this.sprite != null && this.sprite.atlas == null && this.atlasName != null)
		{
			this.sprite.atlas = ResourceManager.Instance.GetAtlasFromBundle(this.atlasName);
			if (this.sprite.atlas == null)
			{
				string atlasFromBundleName = ResourceManager.Instance.GetAtlasFromBundleName(this.atlasName);
				if (atlasFromBundleName != null)
				{
					yield return base.StartCoroutine(ResourceManager.Instance.CoLoadBundleFile(atlasFromBundleName, false));
					this.sprite.atlas = ResourceManager.Instance.GetAtlasFromBundle(this.atlasName);
				}
			}
		}
		yield break;
	}
}
