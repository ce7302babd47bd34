/*
 * Each physics step passes the main camera position times 0.05 to the void material's _VoidOffset.
 */
using UnityEngine;

public class PlayerMisc : MonoBehaviour
{
    public Material voidMat;

    Camera cam;

    void Start() 
    {
        cam = Camera.main;    
    }

    private void FixedUpdate()
    {
        voidMat.SetVector("_VoidOffset", cam.transform.position * 0.05f);
    }
}
