// Stand-in for Anima2D: sprite meshes and the component that shows one; nothing is drawn.
using UnityEngine;

namespace Anima2D
{
    /// <summary>A sprite mesh asset, loaded by Resources from a key=value file (e.g. sprite=body/cloth).</summary>
    public class SpriteMesh : Object
    {
        public Sprite sprite { get; set; }
    }

    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh { get; set; }
        public Color color { get; set; } = Color.white;
        public Material sharedMaterial { get; set; }
    }
}
