// Stand-in for Managed DirectX 9 that draws and plays nothing. A mesh keeps its triangles so rays
// can be tested against them; it reads the text .x format (first Mesh object, its materials).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// Loads the first Mesh object of a text .x file into a vertex array and a triangle index list,
    /// splitting each n-sided face into a fan, and answers ray queries on those triangles; XNode
    /// turns the file into a tree of data objects whose numbers FromFile and ReadMaterial read in
    /// order through a shared cursor.
    /// </summary>
    public enum MeshFlags { SystemMemory = 0x110 }

    public struct ExtendedMaterial
    {
        public Material Material3D;
        public string TextureFilename;
    }

    // Hit point = V0 + U * (V1 - V0) + V * (V2 - V0) of triangle FaceIndex; Dist is measured along
    // the normalised ray direction.
    public struct IntersectInformation
    {
        public int FaceIndex;
        public float U;
        public float V;
        public float Dist;
    }

    public class Mesh : IDisposable
    {
        private readonly Vector3[] vertices;
        private readonly int[] indices; // three per triangle

        private Mesh(Vector3[] vertices, int[] indices)
        {
            this.vertices = vertices;
            this.indices = indices;
        }

        // A regular polygon with sides of the given length, centred at the origin in the XY plane,
        // built as a fan of triangles around a centre vertex.
        public static Mesh Polygon(Device device, float length, int sides)
        {
            // The device argument is never used, and only positions are stored, with no normals.
            Vector3[] v = new Vector3[sides + 1];
            int[] ix = new int[sides * 3];
            double radius = length / (2 * Math.Sin(Math.PI / sides));
            for (int i = 0; i < sides; i++)
            {
                double a = 2 * Math.PI * i / sides;
                v[i + 1] = new Vector3((float)(radius * Math.Cos(a)), (float)(radius * Math.Sin(a)), 0);
                ix[i * 3] = 0;
                ix[i * 3 + 1] = i + 1;
                ix[i * 3 + 2] = (i + 1) % sides + 1;
            }
            return new Mesh(v, ix);
        }

        // Throws IOException if the file can't be read, DirectXException if it can't be parsed.
        public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
        {
            // The options and device arguments are ignored, and only text .x files are accepted,
            // while D3DX also loads binary and compressed .x files.
            string text = File.ReadAllText(filename);
            if (text.Length < 16 || !text.StartsWith("xof ") || text.Substring(8, 4) != "txt ")
                throw new DirectXException("Not a text .x file: " + filename);
            XNode root = XNode.Parse(text.Substring(16));
            XNode mesh = root.Find(n => n.Type == "Mesh") ?? throw new DirectXException("No Mesh in " + filename);

            int at = 0;
            Vector3[] v = new Vector3[mesh.Int(ref at)];
            for (int i = 0; i < v.Length; i++)
                v[i] = new Vector3(mesh.Float(ref at), mesh.Float(ref at), mesh.Float(ref at));
            int faces = mesh.Int(ref at);
            List<int> ix = new List<int>();
            for (int f = 0; f < faces; f++)
            {
                int[] face = new int[mesh.Int(ref at)];
                for (int k = 0; k < face.Length; k++)
                {
                    face[k] = mesh.Int(ref at);
                    if (face[k] < 0 || face[k] >= v.Length) throw new DirectXException("Bad vertex index in " + filename);
                }
                for (int k = 1; k + 1 < face.Length; k++) ix.AddRange(new[] { face[0], face[k], face[k + 1] });
            }

            List<ExtendedMaterial> mats = new List<ExtendedMaterial>();
            XNode list = mesh.Children.Find(n => n.Type == "MeshMaterialList");
            if (list != null)
            {
                foreach (XNode c in list.Children)
                {
                    XNode m = c.Type != null ? c : root.Find(n => n.Type == "Material" && n.Name == c.Name);
                    if (m == null || m.Type != "Material") throw new DirectXException("Bad material in " + filename);
                    mats.Add(ReadMaterial(m));
                }
            }
            materials = mats.ToArray();
            return new Mesh(v, ix.ToArray());
        }

        private static ExtendedMaterial ReadMaterial(XNode m)
        {
            int at = 0;
            float r = m.Float(ref at), g = m.Float(ref at), b = m.Float(ref at), a = m.Float(ref at);
            Material mat = new Material { Diffuse = ToColor(a, r, g, b), SpecularSharpness = m.Float(ref at) };
            mat.Specular = ToColor(1, m.Float(ref at), m.Float(ref at), m.Float(ref at));
            mat.Emissive = ToColor(1, m.Float(ref at), m.Float(ref at), m.Float(ref at));
            XNode tex = m.Children.Find(n => n.Type == "TextureFilename");
            string file = tex != null && tex.Values.Count > 0 ? tex.Values[0].Trim('"') : null;
            return new ExtendedMaterial { Material3D = mat, TextureFilename = file };
        }

        private static Color ToColor(float a, float r, float g, float b) =>
            Color.FromArgb(ToByte(a), ToByte(r), ToByte(g), ToByte(b));

        private static int ToByte(float f) => (int)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);

        public bool Intersect(Vector3 rayPos, Vector3 rayDir)
        {
            IntersectInformation info;
            return Intersect(rayPos, rayDir, out info);
        }

        // Nearest hit in front of the origin; triangles are hit from both sides. Dist is in units of
        // rayDir's own length: the hit is rayPos + rayDir * Dist.
        public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit)
        {
            closestHit = new IntersectInformation();
            bool hit = false;
            double[] d = { rayDir.X, rayDir.Y, rayDir.Z };
            for (int f = 0; f * 3 < indices.Length; f++)
            {
                Vector3 a = vertices[indices[f * 3]];
                double[] e1 = Sub(vertices[indices[f * 3 + 1]], a);
                double[] e2 = Sub(vertices[indices[f * 3 + 2]], a);
                double[] p = Cross(d, e2);
                double det = Dot(e1, p);
                if (det == 0) continue;
                double[] t = Sub(rayPos, a);
                double u = Dot(t, p) / det;
                if (u < 0 || u > 1) continue;
                double[] q = Cross(t, e1);
                double v = Dot(d, q) / det;
                if (v < 0 || u + v > 1) continue;
                double dist = Dot(e2, q) / det;
                if (dist < 0 || (hit && dist >= closestHit.Dist)) continue;
                hit = true;
                closestHit = new IntersectInformation { FaceIndex = f, U = (float)u, V = (float)v, Dist = (float)dist };
            }
            return hit;
        }

        private static double[] Sub(Vector3 a, Vector3 b) => new double[] { a.X - (double)b.X, a.Y - (double)b.Y, a.Z - (double)b.Z };

        private static double[] Cross(double[] a, double[] b) =>
            new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };

        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];

        public void DrawSubset(int attributeID) { }

        public void Dispose() { }
    }

    // One data object of a text .x file: its type, optional name, plain values and child objects.
    // A reference such as "{ Name }" becomes a child with no type.
    internal class XNode
    {
        public string Type;
        public string Name;
        public readonly List<string> Values = new List<string>();
        public readonly List<XNode> Children = new List<XNode>();

        public static XNode Parse(string text)
        {
            List<string> tokens = Tokenize(text);
            int pos = 0;
            XNode root = new XNode();
            root.ReadBody(tokens, ref pos, true);
            return root;
        }

        public XNode Find(Predicate<XNode> match)
        {
            foreach (XNode c in Children)
            {
                XNode found = match(c) ? c : c.Find(match);
                if (found != null) return found;
            }
            return null;
        }

        public int Int(ref int at) => (int)Number(ref at);

        public float Float(ref int at) => (float)Number(ref at);

        private double Number(ref int at)
        {
            double x;
            if (at >= Values.Count || !double.TryParse(Values[at], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                throw new DirectXException("Bad or missing number in " + Type);
            at++;
            return x;
        }

        private void ReadBody(List<string> t, ref int pos, bool top)
        {
            while (pos < t.Count)
            {
                string s = t[pos];
                if (s == "}")
                {
                    if (top) throw new DirectXException("Unbalanced '}' in .x file");
                    pos++;
                    return;
                }
                if (s == "template")
                {
                    while (pos < t.Count && t[pos] != "{") pos++;
                    for (int depth = 0; pos < t.Count; pos++)
                    {
                        if (t[pos] == "{") depth++;
                        else if (t[pos] == "}" && --depth == 0) { pos++; break; }
                    }
                }
                else if (s == "{")
                {
                    XNode r = new XNode();
                    for (pos++; pos < t.Count && t[pos] != "}"; pos++)
                        if (r.Name == null && !t[pos].StartsWith("<")) r.Name = t[pos];
                    pos++;
                    Children.Add(r);
                }
                else if (IsIdent(s) && At(t, pos + 1) == "{")
                {
                    pos += 2;
                    ReadChild(t, ref pos, s, null);
                }
                else if (IsIdent(s) && IsIdent(At(t, pos + 1)) && At(t, pos + 2) == "{")
                {
                    pos += 3;
                    ReadChild(t, ref pos, s, t[pos - 2]);
                }
                else
                {
                    if (!s.StartsWith("<")) Values.Add(s);
                    pos++;
                }
            }
            if (!top) throw new DirectXException("Unexpected end of .x file");
        }

        private void ReadChild(List<string> t, ref int pos, string type, string name)
        {
            XNode c = new XNode { Type = type, Name = name };
            c.ReadBody(t, ref pos, false);
            Children.Add(c);
        }

        private static string At(List<string> t, int i) => i < t.Count ? t[i] : "";

        private static bool IsIdent(string s) => s.Length > 0 && (char.IsLetter(s[0]) || s[0] == '_');

        // Separators ';' and ',' are dropped: the counts in the data say how to read the values.
        private static List<string> Tokenize(string s)
        {
            List<string> t = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c) || c == ';' || c == ',') i++;
                else if (c == '#' || (c == '/' && i + 1 < s.Length && s[i + 1] == '/'))
                    while (i < s.Length && s[i] != '\n') i++;
                else if (c == '{' || c == '}') { t.Add(c.ToString()); i++; }
                else if (c == '"')
                {
                    int end = s.IndexOf('"', i + 1);
                    if (end < 0) throw new DirectXException("Unterminated string in .x file");
                    t.Add(s.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && ";,{}\"".IndexOf(s[i]) < 0) i++;
                    t.Add(s.Substring(start, i - start));
                }
            }
            return t;
        }
    }
}
