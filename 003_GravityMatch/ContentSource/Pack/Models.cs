using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace GravityMatch.ContentPack
{
    /// <summary>
    /// Writes the game's placeholder models: one mesh each, positions and normals, one BasicEffect material.
    /// Sizes are in model units, so that the game's scales give its collision radii.
    /// </summary>
    static class Models
    {
        /// <summary>
        /// Writes models/ship, gravwell, powerup and asteroid under root.
        /// </summary>
        public static void Write(string root)
        {
            // Ship: drawn at scale 0.7 with collision radius 4, so it reaches 4 / 0.7 = 5.7; a flat arrowhead along +X.
            Vector3 tip = new(5.7f, 0, 0), left = new(-4, 4, 0), notch = new(-2.5f, 0, 0), right = new(-4, -4, 0);
            Vector3 top = new(-0.5f, 0, 1.2f), bottom = new(-0.5f, 0, -1.2f), inside = new(-0.5f, 0, 0);
            List<Vector3> ship = new();
            Vector3[] rim = { tip, left, notch, right, tip };
            for (int i = 0; i < 4; i++)
            {
                ship.AddRange(new[] { rim[i], rim[i + 1], top, rim[i], rim[i + 1], bottom });
            }
            Save(root, "ship", Faces(ship, inside), 0.85f);

            // Gravity well: scale 7, collision radius 6, so radius 6 / 7; asteroid: collision radius = scale * 0.8.
            Save(root, "gravwell", Sphere(6f / 7f, 0, 12, 24, true), 0.8f);
            Save(root, "asteroid", Sphere(0.8f, 0.15f, 8, 12, false), 0.6f);

            // Powerup: scale 4, collision radius 3; an octahedron reaching 0.8 (3.2 at scale 4).
            List<Vector3> octahedron = new();
            foreach (float x in new[] { -0.8f, 0.8f })
            {
                foreach (float y in new[] { -0.8f, 0.8f })
                {
                    foreach (float z in new[] { -0.8f, 0.8f })
                    {
                        octahedron.AddRange(new[] { new Vector3(x, 0, 0), new Vector3(0, y, 0), new Vector3(0, 0, z) });
                    }
                }
            }
            Save(root, "powerup", Faces(octahedron, Vector3.Zero), 0.9f);
        }

        /// <summary>
        /// Turns a list of triangles into (position, normal) vertices with flat normals, each triangle wound
        /// clockwise as seen from outside (XNA's front face), outside meaning away from the point inside.
        /// </summary>
        static List<(Vector3, Vector3)> Faces(List<Vector3> triangles, Vector3 inside)
        {
            List<(Vector3, Vector3)> vertices = new();
            for (int i = 0; i < triangles.Count; i += 3)
            {
                Vector3 a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 n = Vector3.Cross(b - a, c - a);
                if (n.LengthSquared() < 1e-12f)
                {
                    continue;
                }
                n = Vector3.Normalize(n);
                if (Vector3.Dot(n, a - inside) > 0)
                {
                    (b, c) = (c, b);
                }
                else
                {
                    n = -n;
                }
                vertices.AddRange(new[] { (a, n), (b, n), (c, n) });
            }
            return vertices;
        }

        /// <summary>
        /// A UV sphere of the given radius, each point moved in or out by up to lump * radius; smooth normals
        /// (the direction from the centre) or flat ones.
        /// </summary>
        static List<(Vector3, Vector3)> Sphere(float radius, float lump, int stacks, int slices, bool smooth)
        {
            Vector3 Point(int i, int j)
            {
                double theta = Math.PI * i / stacks, phi = 2 * Math.PI * j / slices;
                float noise = i == 0 || i == stacks ? 0 : (((i * 73856093) ^ (j % slices * 19349663)) & 1023) / 511.5f - 1;
                float r = radius * (1 + lump * noise);
                return r * new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)(Math.Sin(theta) * Math.Sin(phi)), (float)Math.Cos(theta));
            }
            List<Vector3> triangles = new();
            for (int i = 0; i < stacks; i++)
            {
                for (int j = 0; j < slices; j++)
                {
                    Vector3 a = Point(i, j), b = Point(i + 1, j), c = Point(i + 1, j + 1), d = Point(i, j + 1);
                    triangles.AddRange(new[] { a, b, c, a, c, d });
                }
            }
            List<(Vector3, Vector3)> vertices = Faces(triangles, Vector3.Zero);
            return smooth ? vertices.Select(v => (v.Item1, Vector3.Normalize(v.Item1))).ToList() : vertices;
        }

        /// <summary>
        /// Writes root/models/name.xnb: one bone, one mesh of one part (triangle list, 16-bit indices) and a
        /// BasicEffect with a grey diffuse colour; the vertex buffer, index buffer and effect are shared resources.
        /// </summary>
        static void Save(string root, string name, List<(Vector3, Vector3)> vertices, float gray)
        {
            string[] readers = { "Microsoft.Xna.Framework.Content.ModelReader", "Microsoft.Xna.Framework.Content.VertexBufferReader",
                "Microsoft.Xna.Framework.Content.IndexBufferReader", "Microsoft.Xna.Framework.Content.BasicEffectReader",
                "Microsoft.Xna.Framework.Content.VertexDeclarationReader" }; // the last one reads the vertex buffer's declaration
            Xnb.Write(Path.Combine(root, "models", name + ".xnb"), readers, 3, w =>
            {
                w.Write7BitEncodedInt(1); // the model
                w.Write(1u); // bones: one, unnamed, identity, no parent, no children
                w.Write7BitEncodedInt(0);
                foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
                {
                    w.Write(f);
                }
                w.Write((byte)0);
                w.Write(0u);
                w.Write(1); // meshes: one, unnamed, on bone 0, its bounding sphere, no tag
                w.Write7BitEncodedInt(0);
                w.Write((byte)1);
                WriteVector(w, Vector3.Zero);
                w.Write(vertices.Max(v => v.Item1.Length()));
                w.Write7BitEncodedInt(0);
                w.Write(1); // parts: one, no tag, then shared resources 1-3
                w.Write(0);
                w.Write(vertices.Count);
                w.Write(0);
                w.Write(vertices.Count / 3);
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3);
                w.Write((byte)1); // root bone 0, no model tag
                w.Write7BitEncodedInt(0);

                w.Write7BitEncodedInt(2); // vertex buffer: stride 24, Vector3 Position at 0, Vector3 Normal at 12
                w.Write(24);
                w.Write(2);
                foreach (int[] element in new[] { new[] { 0, 2, 0, 0 }, new[] { 12, 2, 3, 0 } })
                {
                    Array.ForEach(element, w.Write);
                }
                w.Write((uint)vertices.Count);
                foreach ((Vector3 position, Vector3 normal) in vertices)
                {
                    WriteVector(w, position);
                    WriteVector(w, normal);
                }

                w.Write7BitEncodedInt(3); // index buffer: 16-bit, 0..n-1
                w.Write(true);
                w.Write(vertices.Count * 2);
                for (int i = 0; i < vertices.Count; i++)
                {
                    w.Write((ushort)i);
                }

                w.Write7BitEncodedInt(4); // BasicEffect: no texture, diffuse, emissive, specular, power, alpha, no vertex colour
                w.Write("");
                WriteVector(w, new Vector3(gray));
                WriteVector(w, Vector3.Zero);
                WriteVector(w, Vector3.One);
                w.Write(16f);
                w.Write(1f);
                w.Write(false);
            });
        }

        /// <summary>Writes the three components of v.</summary>
        static void WriteVector(BinaryWriter w, Vector3 v)
        {
            w.Write(v.X);
            w.Write(v.Y);
            w.Write(v.Z);
        }
    }
}
