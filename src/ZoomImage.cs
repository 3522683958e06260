/*
 * Scales a rect equally in X and Y to the slider value, leaving Z at 1; Reset sets the slider back
 * to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomImage : MonoBehaviour
{
    public RectTransform ob;
    public Slider slider;

    public void Zoom()
    {
        float scale = slider.value;

        ob.localScale = new Vector3(scale, scale, 1);
    }

    public void Reset()
    {
        slider.value = 1;
    }
}
