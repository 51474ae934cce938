// Stand-in for Unity's Camera: Camera.main is the active object tagged MainCamera. Screen points map to
// the world by one plain top-down view centred on the camera, so that a pointer put on an object's
// screen point casts a ray straight down that hits the object.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>World units per screen pixel of the top-down view.</summary>
        public const float UnitsPerPixel = 0.05f;
        public float fieldOfView = 60;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 p = transform.position;
            var origin = new Vector3(p.x + (screen.x - Screen.width / 2f) * UnitsPerPixel, p.y,
                p.z + (screen.y - Screen.height / 2f) * UnitsPerPixel);
            return new Ray(origin, Vector3.down);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(Screen.width / 2f + (world.x - p.x) / UnitsPerPixel,
                Screen.height / 2f + (world.z - p.z) / UnitsPerPixel, p.y - world.y);
        }
    }
}
