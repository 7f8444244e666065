// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SpriteRenderer, Collider and BoxCollider (Unity is not available on this machine).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared;
        private bool instanced;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }

        // As Unity: the first get makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced && shared != null)
                {
                    shared = new Material(shared);
                    shared.name += " (Instance)";
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }

        // The world box around the MeshFilter's mesh bounds.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Transform t = transform;
                if (f == null || f.sharedMesh == null)
                {
                    return new Bounds(t.position, Vector3.zero);
                }
                Vector3 a = f.sharedMesh.bounds.min, b = f.sharedMesh.bounds.max;
                Bounds r = new Bounds(t.TransformPoint(a), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    r.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z)));
                }
                return r;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
