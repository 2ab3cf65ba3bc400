/*
 * Turns scene fog off just before the attached camera renders and back on after each render.
 */
using UnityEngine;

public class NoFog : MonoBehaviour
{
    bool doWeHaveFogInScene;

    void Start()
    {
        doWeHaveFogInScene = true;
    }

    void OnPreRender()
    {
        RenderSettings.fog = false;
    }

    void OnPostRender()
    {
        RenderSettings.fog = doWeHaveFogInScene;
    }
}
