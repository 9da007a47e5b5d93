// Stand-in for the Unity engine: plain physics (rigid bodies at the fixed step with gravity, bounds
// overlaps reported as collisions/triggers, ray casts against collider bounds), Terrain with a real heightmap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        [NonSerialized] Vector3 m_Force, m_Torque;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 linearVelocity { get { return velocity; } set { velocity = value; } }
        public float linearDamping { get { return drag; } set { drag = value; } }
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += f / Math.Max(mass, 1e-6f); break;
                case ForceMode.Acceleration: m_Force += f; break;
                case ForceMode.Impulse: velocity += f / Math.Max(mass, 1e-6f); break;
                default: velocity += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            Vector3 torque = Vector3.Cross(p - transform.position, f);
            // This stub divides the torque by mass, while Unity scales it by the body's inertia
            // tensor.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_Torque += torque / Math.Max(mass, 1e-6f); else angularVelocity += torque / Math.Max(mass, 1e-6f);
        }
        /// <summary>
        /// This stub adds the torque straight to the angular velocity with no inertia tensor,
        /// unlike Unity.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_Torque += t; else angularVelocity += t; }
        /// <summary>
        /// This stub moves the body at once, while Unity moves it during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public void WakeUp() { }
        internal void Step(float dt)
        {
            if (isKinematic) { m_Force = m_Torque = Vector3.zero; return; }
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += m_Force * dt; angularVelocity += m_Torque * dt;
            velocity *= Math.Max(0, 1 - drag * dt); angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
            m_Force = m_Torque = Vector3.zero;
            Vector3 v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            transform.position += v * dt;
            // In this stub any one rotation freeze flag stops all rotation, while Unity freezes
            // each axis separately.
            if ((constraints & RigidbodyConstraints.FreezeRotation) == 0 && angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public Vector2 textureCoord { get; set; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        [SerializeField] bool m_ColliderEnabled = true;
        public bool enabled { get { return m_ColliderEnabled; } set { m_ColliderEnabled = value; } }
        public PhysicsMaterial material;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds
        {
            get
            {
                var r = GetComponent<Renderer>();
                return r != null ? r.bounds : new Bounds(transform.position, transform.lossyScale);
            }
        }
        public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            // In this stub the normal is the reversed ray direction, not the surface normal Unity
            // gives.
            hit.distance = d; hit.point = ray.GetPoint(d); hit.collider = this; hit.normal = -ray.direction;
            return true;
        }
        public Vector3 ClosestPoint(Vector3 p) { Bounds b = bounds; return Vector3.Min(Vector3.Max(p, b.min), b.max); }
    }
    public class PhysicsMaterial : Object { public float bounciness, dynamicFriction, staticFriction; }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// This box ignores the transform's rotation, while Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds { get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f;
        public override Bounds bounds { get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) * 2; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); } }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f, height = 2; public int direction = 1;
        public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.Scale(new Vector3(radius * 2, height, radius * 2), s)); } }
    }
    /// <summary>
    /// With no bounds override here, sharedMesh and convex play no part in overlaps or ray casts.
    /// </summary>
    public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int i) => contacts[i];
    }
    public struct ContactPoint { public Vector3 point, normal; }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        static bool s_Hooked;

        internal static void Hook() { if (!s_Hooked) { s_Hooked = true; EngineLoop.FixedStep += Step; } }
        static IEnumerable<T> All<T>() where T : Component => EngineLoop.AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

        static void Step()
        {
            foreach (Rigidbody rb in All<Rigidbody>().ToArray()) rb.Step(Time.fixedDeltaTime);
            Collider[] cs = All<Collider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    if (a is TerrainCollider || b is TerrainCollider) { if (!TerrainTouch(a, b)) continue; }
                    else if (!a.bounds.Intersects(b.bounds)) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    now.Add((a, b));
                    // This stub reports only Enter and Exit and never pushes overlapping bodies
                    // apart, unlike Unity, which also sends Stay messages and resolves contacts.
                    if (s_Touching.Contains((a, b))) continue;
                    Report(a, b, "Enter");
                }
            foreach (var p in s_Touching) if (!now.Contains(p) && p.Item1 && p.Item2) Report(p.Item1, p.Item2, "Exit");
            s_Touching.Clear(); s_Touching.UnionWith(now);
        }
        static bool TerrainTouch(Collider a, Collider b)
        {
            TerrainCollider t = a as TerrainCollider ?? (TerrainCollider)b; Collider o = t == a ? b : a;
            if (o is TerrainCollider || t.terrain == null) return false;
            Bounds ob = o.bounds;
            bool touch = ob.min.y <= t.terrain.SampleHeight(ob.center) + t.transform.position.y;
            Rigidbody rb = o.attachedRigidbody;
            if (touch && rb != null && !rb.isKinematic && !o.isTrigger && !t.isTrigger)
            {
                Vector3 p = rb.transform.position; p.y += t.terrain.SampleHeight(ob.center) + t.transform.position.y - ob.min.y; rb.transform.position = p;
                if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            }
            return touch;
        }
        static void Report(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Vector3 rel = (a.attachedRigidbody?.velocity ?? Vector3.zero) - (b.attachedRigidbody?.velocity ?? Vector3.zero);
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || !self.gameObject.activeInHierarchy) continue;
                object arg = trigger ? (object)other : new Collision { collider = other, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = other.ClosestPoint(self.bounds.center) } } };
                string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
                foreach (MonoBehaviour mb in self.GetComponents<MonoBehaviour>())
                {
                    var m = EngineLoop.FindMethod(mb.GetType(), name, arg);
                    // This stub skips disabled behaviours, while Unity also sends collision and
                    // trigger messages to disabled MonoBehaviours.
                    if (m != null && mb.enabled) EngineLoop.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
        /// <summary>
        /// This stub ignores layerMask and q, unlike Unity, which filters hits by them.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = new RaycastHit(); bool any = false;
            foreach (Collider c in All<Collider>())
                if (c.enabled && c.Raycast(ray, out RaycastHit h, maxDistance) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity) => Raycast(new Ray(origin, direction), out hit, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) => Raycast(new Ray(origin, direction), out _, maxDistance);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity) => Raycast(ray, out _, maxDistance);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in All<Collider>()) if (c.enabled && c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        /// <summary>
        /// This stub includes disabled colliders, which Unity leaves out.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 p, float r) => All<Collider>().Where(c => (c.ClosestPoint(p) - p).sqrMagnitude <= r * r).ToArray();
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// In this stub this is always -1, every layer, whatever the names, while Unity builds a
        /// mask from the named layers.
        /// </summary>
        public static int GetMask(params string[] names) => -1;
        /// <summary>
        /// In this stub this is always 0, while Unity returns the layer's index, or -1 for an
        /// undefined name.
        /// </summary>
        public static int NameToLayer(string n) => 0;
    }

    public class TerrainData : Object
    {
        int m_Resolution = 33;
        float[,] m_Heights = new float[33, 33];
        Vector3 m_Size = new Vector3(1000, 600, 1000);
        public int heightmapResolution
        {
            get { return m_Resolution; }
            // This stub does not round to a power of two plus one as Unity does, and it resets
            // every height to zero.
            set { m_Resolution = Math.Max(2, value); m_Heights = new float[m_Resolution, m_Resolution]; }
        }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 heightmapScale => new Vector3(m_Size.x / (m_Resolution - 1), m_Size.y, m_Size.z / (m_Resolution - 1));
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var h = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++)
                    h[y, x] = m_Heights[Mathf.Clamp(yBase + y, 0, m_Resolution - 1), Mathf.Clamp(xBase + x, 0, m_Resolution - 1)];
            return h;
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++) for (int x = 0; x < heights.GetLength(1); x++)
                {
                    int yy = yBase + y, xx = xBase + x;
                    if (yy >= 0 && xx >= 0 && yy < m_Resolution && xx < m_Resolution) m_Heights[yy, xx] = Mathf.Clamp01(heights[y, x]);
                }
        }
        public float GetHeight(int x, int y) => m_Heights[Mathf.Clamp(y, 0, m_Resolution - 1), Mathf.Clamp(x, 0, m_Resolution - 1)] * m_Size.y;
        public float GetInterpolatedHeight(float u, float v)
        {
            float fx = Mathf.Clamp01(u) * (m_Resolution - 1), fy = Mathf.Clamp01(v) * (m_Resolution - 1);
            int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, m_Resolution - 1), y1 = Math.Min(y0 + 1, m_Resolution - 1);
            float tx = fx - x0, ty = fy - y0;
            float h = (m_Heights[y0, x0] * (1 - tx) + m_Heights[y0, x1] * tx) * (1 - ty) + (m_Heights[y1, x0] * (1 - tx) + m_Heights[y1, x1] * tx) * ty;
            return h * m_Size.y;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData = new TerrainData();
        public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 l = worldPosition - transform.position;
            return terrainData.GetInterpolatedHeight(l.x / terrainData.size.x, l.z / terrainData.size.z);
        }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public void Flush() { }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        internal Terrain terrain => GetComponent<Terrain>();
        /// <summary>
        /// This stub takes the bounds and heights from the Terrain component's data, not from this
        /// collider's terrainData field, unlike Unity.
        /// </summary>
        public override Bounds bounds { get { Vector3 s = terrain?.terrainData.size ?? Vector3.zero; return new Bounds(transform.position + s / 2, s); } }
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit(); Terrain t = terrain;
            if (t == null || !bounds.IntersectRay(ray, out float d)) return false;
            float step = Math.Max(0.05f, Math.Min(t.terrainData.heightmapScale.x, t.terrainData.heightmapScale.z) / 4);
            Bounds b = bounds; float end = Math.Min(maxDistance, d + b.size.magnitude);
            for (float s = d; s <= end; s += step)
            {
                Vector3 p = ray.GetPoint(s);
                // Within the terrain's footprint (a step may pass below the bounds' floor).
                if (p.y <= t.SampleHeight(p) + transform.position.y && p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z)
                {
                    // Halves the last step until the crossing of the surface is found.
                    for (float lo = Math.Max(d, s - step), i = 0; i < 24 && s > d; i++)
                    {
                        float mid = (lo + s) / 2; Vector3 q = ray.GetPoint(mid);
                        if (q.y <= t.SampleHeight(q) + transform.position.y) { s = mid; p = q; } else lo = mid;
                    }
                    // In this stub the normal is always straight up, not the terrain's surface
                    // normal.
                    hit.distance = s; hit.point = new Vector3(p.x, t.SampleHeight(p) + transform.position.y, p.z); hit.collider = this; hit.normal = Vector3.up;
                    return true;
                }
            }
            return false;
        }
    }
}
