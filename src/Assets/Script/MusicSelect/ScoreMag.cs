/*
 * Shows the score multiplier as one texture: values 1 to 6 map to texs[0] to texs[5], and larger
 * values such as the fever value 10 use texs[5].
 */
using UnityEngine;

public class ScoreMag : MonoBehaviour
{
    private Renderer thisRen;
    public Texture2D[] texs;

    void Awake()
    {
        thisRen = renderer;
    }

    public void SetValue(int value)
    {
        value--;
        if (value > 5)
            value = 5;
        thisRen.material.mainTexture = texs[value];
    }
}
