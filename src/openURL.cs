/*
 * Opens the given string as a URL through Application.OpenURL; Start and Update are empty.
 */
using UnityEngine;

public class openURL : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void Open(string value)
    {
        Application.OpenURL(value);
    }
}
