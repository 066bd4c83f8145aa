/*
 * Sizes a bar's front rectangle between minWidth and its width at Start according to a rage
 * fraction, and toggles an ornament.
 */
using UnityEngine;
using UnityEngine.UI;

public class RageBarHandler : MonoBehaviour
{
	public RectTransform frontTransform;
	public GameObject ornamentFront;

	public float minWidth;
	private float baseWidth;

	void Start()
	{
		baseWidth = frontTransform.sizeDelta.x;
	}

	public void OnNewRagePercent(float value)
	{
		value = Mathf.Clamp(value, 0, 1);
		Vector2 sizeDelta = frontTransform.sizeDelta;
		// Width is linear in the clamped fraction: baseWidth 200, minWidth 20 and value 0.5 give
		// 110.
		sizeDelta.x = (baseWidth - minWidth) * value + minWidth;
		frontTransform.sizeDelta = sizeDelta;
	}

	public void SetRageEnabled(bool rageEnabled)
	{
		ornamentFront.SetActive(rageEnabled);
	}
}
