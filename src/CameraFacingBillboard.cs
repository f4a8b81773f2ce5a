/*
 * Each frame, even in edit mode, aligns this object's rotation with the main camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFacingBillboard : MonoBehaviour
{
    void Update()
    {
        transform.LookAt(transform.position + Camera.main.transform.rotation *
        Vector3.forward, Camera.main.transform.rotation * Vector3.up);
    }
}
