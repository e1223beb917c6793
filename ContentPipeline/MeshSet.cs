/*
 * Collects triangles into named vertex lists and turns them into content-pipeline meshes. Each
 * shape method fetches or creates its list through Get and appends three unshared vertices per
 * triangle, with the face normal, fixed corner texture coordinates and a bone index. Shapes given
 * the same name merge into one mesh. Finish then builds one mesh per name, in the order the names
 * were first used, gives each the material returned by the constructor's delegate, and adds blend
 * channels only for skinned sets. Add all shapes before calling Finish.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ContentPipeline
{
    /// <summary>
    /// Named meshes built from small flat-shaded shapes, in the order their names first appear.
    /// Every vertex has a position, normal and texture coordinate; skinned sets add blend
    /// indices and weights (one bone per shape). Triangles are clockwise seen from outside.
    /// </summary>
    public class MeshSet
    {
        /// <summary>
        /// The Bone field reaches the output only when the set is skinned; Box and Sphere always
        /// store bone 0.
        /// </summary>
        struct Vertex
        {
            public Vector3 Position, Normal;
            public Vector2 TexCoord;
            public int Bone;
        }

        readonly bool skinned;
        readonly Func<string, MaterialContent> materialFor;
        /// <summary>
        /// Dictionary enumeration order is not defined, so this list keeps the order in which names
        /// first appear for Finish.
        /// </summary>
        readonly List<string> names = new List<string>();
        readonly Dictionary<string, List<Vertex>> meshes = new Dictionary<string, List<Vertex>>();

        public MeshSet(bool skinned, Func<string, MaterialContent> materialFor)
        {
            this.skinned = skinned;
            this.materialFor = materialFor;
        }

        /// <summary>
        /// This is the only place names are registered, so every shape method must fetch its list
        /// through it.
        /// </summary>
        List<Vertex> Get(string name)
        {
            List<Vertex> vertices;
            if (!meshes.TryGetValue(name, out vertices))
            {
                vertices = new List<Vertex>();
                names.Add(name);
                meshes.Add(name, vertices);
            }
            return vertices;
        }

        /// <summary>
        /// One triangle (a, b, c clockwise from outside), each corner transformed by transform.
        /// </summary>
        void Triangle(List<Vertex> mesh, Vector3 a, Vector3 b, Vector3 c, Matrix transform, int bone)
        {
            // With corners clockwise from outside, the cross product (c - a) × (b - a) points
            // outward. TransformNormal ignores translation. The result is normalized because a
            // scale changes its length; radius 2 in Sphere, for example, doubles it.
            Vector3 normal = Vector3.Normalize(Vector3.TransformNormal(Vector3.Cross(c - a, b - a), transform));
            Vector3[] corners = { a, b, c };
            for (int i = 0; i < 3; i++)
            {
                Vertex vertex = new Vertex();
                vertex.Position = Vector3.Transform(corners[i], transform);
                vertex.Normal = normal;
                // Corners a, b and c get texture coordinates (0,0), (1,0) and (0,1).
                vertex.TexCoord = new Vector2(i == 1 ? 1 : 0, i == 2 ? 1 : 0);
                vertex.Bone = bone;
                mesh.Add(vertex);
            }
        }

        /// <summary>
        /// An octahedron with half-extents size along the local axes, centred at centre.
        /// </summary>
        public void Octahedron(string mesh, Vector3 centre, Vector3 size, Matrix transform, int bone)
        {
            List<Vertex> triangles = Get(mesh);
            for (int octant = 0; octant < 8; octant++)
            {
                // The three octant bits choose the sign of each axis. Octant 0 is +X+Y+Z, and
                // octant 5 is -X+Y-Z.
                Vector3 x = new Vector3((octant & 1) == 0 ? size.X : -size.X, 0, 0);
                Vector3 y = new Vector3(0, (octant & 2) == 0 ? size.Y : -size.Y, 0);
                Vector3 z = new Vector3(0, 0, (octant & 4) == 0 ? size.Z : -size.Z);
                // An odd number of negative axes mirrors the face, so the corner order is swapped
                // to keep it clockwise from outside. A zero half-extent makes the product 0, and
                // that octant takes the second order.
                bool even = (Math.Sign(x.X) * Math.Sign(y.Y) * Math.Sign(z.Z)) > 0;
                if (even)
                    Triangle(triangles, centre + x, centre + z, centre + y, transform, bone);
                else
                    Triangle(triangles, centre + x, centre + y, centre + z, transform, bone);
            }
        }

        /// <summary>
        /// An axis-aligned box from min to max.
        /// </summary>
        public void Box(string mesh, Vector3 min, Vector3 max)
        {
            List<Vertex> triangles = Get(mesh);
            Vector3 size = max - min;
            Vector3[] axes = { new Vector3(size.X, 0, 0), new Vector3(0, size.Y, 0), new Vector3(0, 0, size.Z) };
            for (int axis = 0; axis < 3; axis++)
            {
                // The other two axes in cyclic order. For axis X, u is Y and v is Z, so (u+v)×u
                // gives -X at the min face.
                Vector3 u = axes[(axis + 1) % 3], v = axes[(axis + 2) % 3];
                // The face at min (normal -axis) and the face at max (normal +axis).
                Triangle(triangles, min, min + u, min + u + v, Matrix.Identity, 0);
                Triangle(triangles, min, min + u + v, min + v, Matrix.Identity, 0);
                // The opposite face lies one full extent along the axis. Its reversed winding
                // gives the +axis normal. The box ends up with twelve triangles.
                Vector3 top = min + axes[axis];
                Triangle(triangles, top, top + u + v, top + u, Matrix.Identity, 0);
                Triangle(triangles, top, top + v, top + u + v, Matrix.Identity, 0);
            }
        }

        /// <summary>
        /// A sphere of the given radius, with 8 slices and 6 stacks.
        /// </summary>
        public void Sphere(string mesh, Vector3 centre, float radius)
        {
            List<Vertex> triangles = Get(mesh);
            const int slices = 8, stacks = 6;
            for (int i = 0; i < stacks; i++)
            {
                for (int j = 0; j < slices; j++)
                {
                    Vector3 a = Point(i, j, stacks, slices), b = Point(i, j + 1, stacks, slices);
                    Vector3 c = Point(i + 1, j + 1, stacks, slices), d = Point(i + 1, j, stacks, slices);
                    // Scaling comes before translation, so the unit sphere from Point is resized
                    // about its centre and then moved.
                    Matrix transform = Matrix.CreateScale(radius) * Matrix.CreateTranslation(centre);
                    // At stack 0 both a and b sit on the top pole, so triangle a, c, b would be
                    // degenerate. The same holds for the last stack at the bottom. That leaves 8 +
                    // 64 + 8 = 80 triangles.
                    if (i > 0)
                        Triangle(triangles, a, c, b, transform, 0);
                    if (i < stacks - 1)
                        Triangle(triangles, a, d, c, transform, 0);
                }
            }
        }

        static Vector3 Point(int stack, int slice, int stacks, int slices)
        {
            // Theta runs from 0 at +Y to pi at -Y; stack 3 of 6 lies on the equator with y = 0.
            // Slice 8 gives phi = 2pi, which closes the ring at slice 0.
            float theta = MathHelper.Pi * stack / stacks, phi = MathHelper.TwoPi * slice / slices;
            return new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta), (float)(Math.Sin(theta) * Math.Sin(phi)));
        }

        /// <summary>
        /// A root node holding every mesh (one vertex per triangle corner).
        /// </summary>
        public NodeContent Finish(string rootName, ContentIdentity identity)
        {
            NodeContent root = new NodeContent();
            root.Name = rootName;
            root.Identity = identity;
            foreach (string name in names)
            {
                MeshBuilder builder = MeshBuilder.StartMesh(name);
                List<Vertex> vertices = meshes[name];
                foreach (Vertex vertex in vertices)
                    builder.CreatePosition(vertex.Position);
                // All channels are created before the first AddTriangleVertex, as MeshBuilder
                // requires.
                int normal = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal(0));
                int texCoord = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));
                int indices = -1, weights = -1;
                if (skinned)
                {
                    indices = builder.CreateVertexChannel<Byte4>(VertexChannelNames.EncodeName(VertexElementUsage.BlendIndices, 0));
                    weights = builder.CreateVertexChannel<Vector4>(VertexChannelNames.EncodeName(VertexElementUsage.BlendWeight, 0));
                }
                builder.SetMaterial(materialFor(name));
                for (int i = 0; i < vertices.Count; i++)
                {
                    builder.SetVertexChannelData(normal, vertices[i].Normal);
                    builder.SetVertexChannelData(texCoord, vertices[i].TexCoord);
                    if (skinned)
                    {
                        // Each vertex is bound wholly to its one bone: the index sits in the first
                        // Byte4 component with weight 1.
                        builder.SetVertexChannelData(indices, new Byte4(vertices[i].Bone, 0, 0, 0));
                        builder.SetVertexChannelData(weights, new Vector4(1, 0, 0, 0));
                    }
                    builder.AddTriangleVertex(i);
                }
                root.Children.Add(builder.FinishMesh());
            }
            return root;
        }
    }
}
