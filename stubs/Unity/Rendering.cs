// Stand-in for the engine's rendering components that the scripts use: they hold the values that
// the scripts set (materials, meshes, sprites, colours, texts) and draw nothing. The camera maps one
// 1280x720 screen onto the world plane in front of it, 50 pixels a unit, centred on the screen.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        public void SetTexture(string property, Texture texture)
        {
            textures[property] = texture;
        }

        readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public void Play()
        {
        }
    }

    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 50f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The first active camera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
        }
    }
}
