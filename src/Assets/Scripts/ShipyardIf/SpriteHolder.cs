using UnityEngine;

// 프리팹 안의 스프라이트들을 순서대로 들고 있다 (SpaceSkillIconSet: 0=배경, 1=아이콘)
public class SpriteHolder : MonoBehaviour
{
	public UISprite[] sprites;

	void Awake()
	{
		// 프리팹에서 지정되지 않았으면 자식 스프라이트를 순서대로 잡는다
		if(sprites == null || sprites.Length == 0)
		{
			sprites = GetComponentsInChildren<UISprite>(true);
		}
	}
}
