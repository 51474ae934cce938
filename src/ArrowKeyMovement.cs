/*
 * Moves the object each frame while arrow keys are held, in its own local X/Y plane, at speed
 * units per second.
 */
using UnityEngine;

public class ArrowKeyMovement : MonoBehaviour
{
    public float speed = 10.0f;

    void Update()
    {
        // Opposite keys cancel out, and the Vector2 sum becomes a Vector3 with z = 0.
        Vector3 movement = Vector2.up * (Input.GetKey(KeyCode.UpArrow) ? 1 : 0) +
                           Vector2.left * (Input.GetKey(KeyCode.LeftArrow) ? 1 : 0) +
                           Vector2.right * (Input.GetKey(KeyCode.RightArrow) ? 1 : 0) +
                           Vector2.down * (Input.GetKey(KeyCode.DownArrow) ? 1 : 0);

        movement = movement * Time.deltaTime * speed;

        transform.Translate(new Vector3(movement.x, movement.y, 0));
    }
}
