// Stands in for the Unity engine's renderers, colliders, meshes and lights: holders of state that draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public Material material { get { return mat ?? (mat = new Material((Shader)null)); } set { mat = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        /// <summary>
        /// isVisible is always false in this stub, while in Unity it is true whenever any camera
        /// can see the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } }
    public class Mesh : Object { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class Light : Behaviour { public Color color { get; set; } = Color.white; }
    public class GUIText : Behaviour { public string text { get; set; } }
}
