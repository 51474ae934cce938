using UnityEngine;

// Define a class named Orbit
public class Orbit : MonoBehaviour
{
    public Transform _orbitTarget; // Transform of the object to orbit around
    public float _distance = 10.0f; // Distance from the target
    public float _speed = 1.0f; // Speed of orbiting
    public float _verticalAngle = 45.0f; // Vertical angle of orbiting

    /// <summary>
    /// Position is rebuilt from Time.time every frame, and after RotateAround the object stays
    /// _distance from the target, tilted by _verticalAngle.
    /// </summary>
    void Update()
    {
        // Get the position of the target, or set it to Vector3.zero if target is null
        Vector3 targetPosition = _orbitTarget ? _orbitTarget.position : Vector3.zero;
        // Calculate the position on the circle
        float x = Mathf.Cos(Time.time * _speed);
        float z = Mathf.Sin(Time.time * _speed);
        // Place the object on the circle around the target
        transform.position = targetPosition + new Vector3(x, 0, z).normalized * _distance;
        // Make the object look at the target
        transform.LookAt(targetPosition);
        // Rotate the object to create a vertical orbiting effect
        transform.RotateAround(targetPosition, transform.right, _verticalAngle);
    }
}
