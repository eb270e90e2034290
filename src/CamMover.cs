/*
 * Flies the object with the Horizontal and Vertical axes on x and y and the z and x keys on z,
 * scaled by speed and frame time.
 */
using UnityEngine;

public class CamMover : MonoBehaviour
{
    public float speed = 10;

    void Update()
    {
        MoveIt();
    }

    void FixedUpdate()
    {
        MoveIt();
    }

    void MoveIt()
    {
        float zTmp = 0;
        if (Input.GetKey("z"))
            zTmp++;
        if (Input.GetKey("x"))
            zTmp--;

        transform.position += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), zTmp) * Time.deltaTime * speed;
    }
}
