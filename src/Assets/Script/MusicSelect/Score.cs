/*
 * Draws a number as digit textures on up to seven renderers and blanks the unused ones.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
    public Renderer[] rens;
    public Texture2D[] texs;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetValue(int value)
    {
        string s = value.ToString();
        int len = s.Length - 1;
        int i = 0;
        // Reads digits from last to first, so 42 puts 2 in rens[0], 4 in rens[1] and texs[10] in
        // rens[2] to rens[6].
        while (len >= 0)
        {
            rens[i].material.mainTexture = texs[s[len] - '0'];
            len--;
            i++;
        }
        for (; i < 7; i++)
        {
            rens[i].material.mainTexture = texs[10];
        }
    }
}
