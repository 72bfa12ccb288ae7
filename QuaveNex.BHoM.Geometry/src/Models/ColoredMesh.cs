/*
 * Pairs a mesh with one colour per face and derives per-vertex colours. GetVertexColors averages
 * the colours of every face that uses a vertex, reading FaceColors by face position, so that list
 * must cover each face.
 */
using System.Drawing;
using AIQ.Primitives.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Models
{
    public class ColoredMesh
    {
        public Mesh Mesh { get; set; }

        public List<Color> FaceColors { get; set; }

        public ColoredMesh(Mesh mesh, List<Color> faceColors)
        {
            this.Mesh = mesh;
            this.FaceColors = faceColors;
        }

        public List<Color> GetVertexColors()
        {
            var colors = new List<Color>();

            for (var vertexIndex = 0; vertexIndex < this.Mesh.Vertices.Count; vertexIndex++)
            {
                // Scans all faces for each vertex, so cost grows as vertices times faces.
                var color = this.Mesh.Faces.Select((face, index) => (face, index))
                    .Where((x) => x.face.Vertices().Contains(vertexIndex)).Select(x => x.index).ToList()
                    .Select(i => this.FaceColors[i]).ToList().Average();
                colors.Add(color);
            }

            return colors;
        }
    }
}
