using UnityEngine;

/// <summary>
/// Pulses a sprite's alpha between the bounds below, 0.04 per frame, so the speed follows frame
/// rate.
/// </summary>
public class HammerXController : MonoBehaviour
{
    private float alpha = -0.6f;
    private bool isUp = true;

    private Color color;

    // Start is called before the first frame update
    private void Start()
    {
        color = GetComponent<SpriteRenderer>().color;
    }

    // Update is called once per frame
    private void Update()
    {

        if (isUp)
            alpha += 0.04f;
        else
            alpha -= 0.04f;

        if (alpha > 0.7f)
        {
            isUp = false;
        }
        // Alpha below zero is drawn as transparent, so the marker stays invisible for part of each
        // cycle.
        if (alpha < -1.5f)
        {
            isUp = true;
        }

        color = new Color(color.r, color.g, color.b, alpha);
        GetComponent<SpriteRenderer>().color = color;
    }
}
