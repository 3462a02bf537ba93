/*
 * Keeps a buff visual on a unit's position. Init stores the transform to follow, restarts every
 * child tween from its beginning and scales the sprite. Each LateUpdate copies only the position,
 * and destroys the effect once the followed object is gone or inactive.
 */
using UnityEngine;

public class BuffEffect : MonoBehaviour
{
	private Transform trParent;
    public Transform trEffectParent;

    public UISprite spEffect;
    
    public void Init(Transform _trParent, float _scale)
    {
        trParent = _trParent;

        //tweener 초기화
        var array = trEffectParent.GetComponentsInChildren<UITweener>();
        for (int i = 0, imax = array.Length; i < imax; ++i)
        {
            array[i].ResetToBeginning();
            array[i].enabled = true;
        }

        spEffect.transform.localScale = new Vector3(_scale, _scale, _scale);
    }

	private void LateUpdate()
	{
		// 전체적으로 Position만 동일하게함.
        if (trParent != null && trParent.gameObject.activeInHierarchy) {
            
            transform.position = trParent.position;
            
        }
        else
        {
		    GameObject.Destroy(gameObject);
        }
	}
}
