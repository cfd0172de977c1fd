// Stand-in for the game engine's cameras, renderers, meshes, materials, textures and immediate-mode GUI. They keep
// their state (a texture's pixels, a mesh's vertices, a material's colour) and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;

        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
        public static Camera mainCamera { get { return main; } }

        /// <summary>The ray from the camera through a screen point (bottom-left origin), perspective or orthographic.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float lAspect = (float)Screen.width / Screen.height;
            float lX = position.x / Screen.width * 2f - 1f, lY = position.y / Screen.height * 2f - 1f;
            if (orthographic)
                return new Ray(transform.position + transform.right * (lX * orthographicSize * lAspect) + transform.up * (lY * orthographicSize), transform.forward);
            float lHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(transform.position, transform.forward + transform.right * (lX * lHalf * lAspect) + transform.up * (lY * lHalf));
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, never null; Unity returns null when no shader of that
        /// name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        internal Material[] mMaterials = new Material[0];
        bool mInstanced;

        public Material sharedMaterial
        {
            get { return mMaterials.FirstOrDefault(); }
            set { mMaterials = new[] { value }; mInstanced = false; }
        }
        /// <summary>The renderer's own copy of its first material, made at first use.</summary>
        public Material material
        {
            get
            {
                if (!mInstanced && mMaterials.Length > 0 && mMaterials[0] != null)
                {
                    mMaterials[0] = new Material(mMaterials[0]) { name = mMaterials[0].name + " (Instance)" };
                    mInstanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials { get { return mMaterials; } set { mMaterials = value; } }
        /// <summary>No meshes ship: the unit box around the object, in world space.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector2[] mUV = new Vector2[0];
        int[] mStrip = new int[0];

        /// <summary>Getters hand out copies, as the engine does.</summary>
        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])mUV.Clone(); } set { mUV = (Vector2[])value.Clone(); } }
        /// <summary>
        /// The submesh argument is ignored: one strip is kept for the whole mesh, and
        /// GetTriangleStrip returns it whatever submesh is asked for.
        /// </summary>
        public void SetTriangleStrip(int[] triangles, int submesh) { mStrip = (int[])triangles.Clone(); }
        public int[] GetTriangleStrip(int submesh) { return (int[])mStrip.Clone(); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Texture
    {
        Color[] mPixels;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        /// <summary>
        /// The mipmap argument is ignored and no mip levels are kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
            this.format = format;
        }
        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            mPixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { mPixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    /// <summary>Immediate-mode GUI: rectangles in GUI coordinates (top-left origin); buttons answer a mouse click inside them.</summary>
    public static class GUI
    {
        public static Color color = Color.white;
        static Vector2? sClick;

        internal static void BeginFrame()
        {
            // A click is taken on the frame the left button goes down; Unity's GUI.Button reports
            // true when the button is released over it.
            sClick = Input.GetMouseButtonDown(0) ? new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) : (Vector2?)null;
        }

        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { return Clicked(position); }
        /// <summary>A grid of buttons, xCount a row; a click on one selects it.</summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int lRows = (texts.Length + xCount - 1) / xCount;
            float lWidth = position.width / xCount, lHeight = position.height / lRows;
            for (int i = 0; i < texts.Length; i++)
                if (Clicked(new Rect(position.x + i % xCount * lWidth, position.y + i / xCount * lHeight, lWidth, lHeight))) return i;
            return selected;
        }

        static bool Clicked(Rect position)
        {
            if (sClick == null || !position.Contains(sClick.Value)) return false;
            sClick = null;
            return true;
        }
    }
}
