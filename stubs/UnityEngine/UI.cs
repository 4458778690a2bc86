// A plain stand-in for the Unity engine's UI (UnityEngine.UI), not the engine: it plays the
// canvas's part by rebuilding a graphic's mesh into a readable VertexHelper; nothing is rendered.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f);

        /// <summary>The mesh built by the last rebuild.</summary>
        public VertexHelper mesh { get; } = new VertexHelper();

        public virtual void SetAllDirty() => OnPopulateMesh(mesh);

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class VertexHelper
    {
        public List<UIVertex> vertices { get; } = new List<UIVertex>();
        public List<int> indices { get; } = new List<int>();

        public int currentVertCount => vertices.Count;

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v) => vertices.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2) => indices.AddRange([idx0, idx1, idx2]);
    }
}
