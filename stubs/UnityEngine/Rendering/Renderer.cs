// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SpriteRenderer, LineRenderer, ParticleSystemRenderer):
// they keep their materials, sorting and line state; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_SharedMaterials = new Material[0];
        bool m_Instanced;
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>True while enabled on an active object (the stand-in has no culling).</summary>
        public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public int sortingOrder { get; set; }
        /// <summary>
        /// The name and the ID are separate here, so setting one leaves the other unchanged, and
        /// the name starts as null. In Unity both refer to one sorting layer, and a new renderer's
        /// name is "Default".
        /// </summary>
        public string sortingLayerName { get; set; }
        public int sortingLayerID { get; set; }

        /// <summary>
        /// The box always has zero size and is centred on the transform's position. Unity instead
        /// gives the world-space box that encloses what the renderer draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = false;
            }
        }

        /// <summary>The renderer's own copy of its materials, made on first use as Unity does.</summary>
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        void Instance()
        {
            if (m_Instanced) return;
            if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
            for (int i = 0; i < m_SharedMaterials.Length; i++)
            {
                Material source = m_SharedMaterials[i];
                if (ReferenceEquals(source, null)) continue;
                Material copy = new Material(source);
                copy.name = source.name + " (Instance)";
                m_SharedMaterials[i] = copy;
            }
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public SpriteRenderer()
        {
            color = Color.white;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] positions = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, positions, Math.Min(m_Positions.Length, positions.Length));
                m_Positions = positions;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public Gradient colorGradient { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>Stand-in for UnityEngine.Sprite: a region of a texture.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            // The pivot is stored exactly as passed. In Unity, Sprite.Create takes it relative to
            // the rect (0 to 1), and Sprite.pivot reports it in pixels. For a 64 by 32 rect with
            // (0.5, 0.5), Unity gives (32, 16), but this stub gives (0.5, 0.5).
            sprite.pivot = pivot;
            return sprite;
        }
    }
}
