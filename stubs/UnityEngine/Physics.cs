// Stand-in for the Unity engine (see README.md): vectors, colliders, raycasts and the camera.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        internal float this[int index] { get { return index == 0 ? this.x : index == 1 ? this.y : this.z; } }

        public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z); } }

        public Vector3 normalized { get { float m = this.magnitude; return m > 1E-05f ? this / m : zero; } }

        public void Normalize()
        {
            this = this.normalized;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        // As in Unity, equal when nearly so.
        public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < 1E-05f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other)
        {
            return other is Vector3 v && this == v;
        }

        public override int GetHashCode()
        {
            return (this.x, this.y, this.z).GetHashCode();
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({this.x:F2}, {this.y:F2}, {this.z:F2})");
        }
    }

    // Nothing here is rotated.
    public struct Quaternion
    {
        /// <summary>
        /// Quaternion.identity here is a struct with no components at all, unlike Unity, where
        /// identity is the rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider : Component
    {
    }

    // The one collider shape: a box centred on its transform.
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal bool Hit(Ray ray, out float distance)
        {
            // The box takes neither rotation nor scale from its transform, unlike Unity, whose box
            // collider is scaled and turned with its object.
            Vector3 min = this.transform.position - this.size * 0.5f, max = this.transform.position + this.size * 0.5f;
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float origin = ray.origin[i], dir = ray.direction[i];
                if (Math.Abs(dir) < 1E-06f)
                {
                    if (origin < min[i] || origin > max[i])
                    {
                        far = -1f;
                    }
                    continue;
                }
                float t1 = (min[i] - origin) / dir, t2 = (max[i] - origin) / dir;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        internal float DistanceTo(Vector3 point)
        {
            Vector3 min = this.transform.position - this.size * 0.5f, max = this.transform.position + this.size * 0.5f;
            var closest = new Vector3(Math.Clamp(point.x, min.x, max.x), Math.Clamp(point.y, min.y, max.y), Math.Clamp(point.z, min.z, max.z));
            return Vector3.Distance(point, closest);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit on an active collider whose object's layer is in the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            bool found = false;
            // An origin inside a box counts as a hit at distance 0, since near starts at 0, unlike
            // Unity, whose raycasts do not detect a collider that contains their origin.
            foreach (var box in Engine.components.OfType<BoxCollider>().Where(b => b.gameObject.activeInHierarchy && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                if (box.Hit(ray, out float distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, transform = box.transform };
                    found = true;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Engine.components.OfType<BoxCollider>().Where(b => b.gameObject.activeInHierarchy && b.DistanceTo(position) <= radius).ToArray<Collider>();
        }
    }

    // An orthographic camera looking along +z: a screen point is a world x and y.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(new Vector3(pos.x, pos.y, this.transform.position.z), new Vector3(0f, 0f, 1f));
        }
    }
}
