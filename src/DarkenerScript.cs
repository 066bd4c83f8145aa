using System.Collections;
using UnityEngine;

/// <summary>
/// The fade-out screen between levels: once it has faded, LevelManager changes the scene.
/// </summary>
public class DarkenerScript : MonoBehaviour
{
    public float fadeTime = 1.0f;

    public void Reset()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(fadeTime);
        LevelManager.instance.OnFadeOutComplete();
    }
}
