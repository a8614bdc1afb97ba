// One AC3D object (world, poly, group or light) with its vertices, surfaces, texture and kids.
// After loading it moves its vertices to absolute (model) coordinates, prepares the per-vertex
// data of its mesh (positions, texture coordinates, normals, triangles) and loads its texture.
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.evnero.loaders.ac3d
{
    public class AC3DObject
    {
        public const int WORLD = 0;
        public const int POLY = 1;
        public const int GROUP = 2;
        public const int LIGHT = 200;

        public int type;
        public String name;
        public AC3DObject parent;

        private String textureFilename;
        private String texturePath;
        private float[] rotation;
        private float[] translation;
        private float[][] vertices;
        private float rept;
        private float repp;
        private float offt;
        private float offp;
        private float crease;

        private ArrayList surfaces = new ArrayList();
        private ArrayList kids_ = new ArrayList();

        private Texture2D texture;
        private bool textureLoaded = false;

        // Mesh data made by organizeSurfaces (null when the object has no faces).
        internal Vector3[] meshVertices;
        internal Vector2[] meshUVs;
        internal Vector3[] meshNormals;
        internal int[] meshTriangles;
        internal int meshMaterial = -1;

        /// <summary>
        /// Create an object
        /// </summary>
        /// <param name="type">0 world, 1 poly, 2 group, 200 light</param>
        /// <param name="name">Name of the object</param>
        /// <param name="textureFilename">Texture file, relative to texturePath (null: no texture)</param>
        /// <param name="texturePath">Folder of the model file</param>
        /// <param name="matrix">Rotation matrix relative to the parent, 3x3 row by row as in the file</param>
        /// <param name="translation">Location relative to the parent</param>
        /// <param name="vertices">Vertices (x, y, z) relative to this object</param>
        /// <param name="rept">Texture repeat in u</param>
        /// <param name="repp">Texture repeat in v</param>
        /// <param name="offt">Texture offset in u</param>
        /// <param name="offp">Texture offset in v</param>
        /// <param name="crease">Crease angle in degrees for smooth shaded surfaces</param>
        public AC3DObject(int type, String name, String textureFilename, String texturePath, float[] matrix, float[] translation, float[][] vertices, float rept, float repp, float offt, float offp, float crease)
        {
            this.type = type;
            this.name = name;
            this.textureFilename = textureFilename;
            this.texturePath = texturePath;
            this.translation = translation;
            this.vertices = vertices;
            this.rept = rept;
            this.repp = repp;
            this.offt = offt;
            this.offp = offp;
            this.crease = crease;

            // The loader has already negated the third row of the matrix (and the z of the
            // translation) for a left-handed result. The vertices this matrix is applied to are
            // mirrored as well (z = -z), so the third column is negated too: the rotation used
            // is S*M*S with S = diag(1, 1, -1), the AC3D rotation seen in mirrored coordinates.
            this.rotation = matrix;
            if (AC3DModel.convertLeftHanded)
            {
                this.rotation[2] = -this.rotation[2];
                this.rotation[5] = -this.rotation[5];
                this.rotation[8] = -this.rotation[8];
            }
        }

        /// <summary>
        /// Add a surface (its first two vertex references already swapped by the loader when
        /// converting to left-handed coordinates)
        /// </summary>
        public virtual void addSurface(AC3DSurface surface)
        {
            surfaces.Add(surface);
        }

        /// <summary>
        /// Add a kid object; this object becomes its parent
        /// </summary>
        public virtual void addObject(AC3DObject kid)
        {
            kid.parent = this;
            kids_.Add(kid);
        }

        /// <summary>
        /// Location relative to the parent (left-handed with AC3DModel.convertLeftHanded)
        /// </summary>
        internal Vector3 location
        {
            get
            {
                return new Vector3(translation[0], translation[1], translation[2]);
            }
        }

        /// <summary>
        /// Rotation relative to the parent: its columns are where the object's z and y axes point
        /// </summary>
        internal Quaternion localRotation
        {
            get
            {
                float[] m = rotation;
                return Quaternion.LookRotation(new Vector3(m[2], m[5], m[8]), new Vector3(m[1], m[4], m[7]));
            }
        }

        internal ArrayList kids
        {
            get
            {
                return kids_;
            }
        }

        /// <summary>
        /// Move the vertices of this object and of all its kids to absolute coordinates: each vertex
        /// gets the rotation and location of its object, then those of the parent, and so on up to
        /// the world object. With AC3DModel.convertLeftHanded the vertices are mirrored (z = -z) first.
        /// </summary>
        public virtual void adjustVertices()
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                float[] v = vertices[i];
                if (AC3DModel.convertLeftHanded)
                {
                    v[2] = -v[2];
                }

                for (AC3DObject obj = this; obj != null; obj = obj.parent)
                {
                    obj.toParentSpace(v);
                }
            }

            foreach (AC3DObject kid in kids_)
            {
                kid.adjustVertices();
            }
        }

        /// <summary>
        /// Point from this object's space to its parent's space: rotation (row by row), then location
        /// </summary>
        private void toParentSpace(float[] v)
        {
            float[] m = rotation;
            float x = m[0] * v[0] + m[1] * v[1] + m[2] * v[2] + translation[0];
            float y = m[3] * v[0] + m[4] * v[1] + m[5] * v[2] + translation[1];
            float z = m[6] * v[0] + m[7] * v[1] + m[8] * v[2] + translation[2];
            v[0] = x;
            v[1] = y;
            v[2] = z;
        }

        /// <summary>
        /// Prepare the mesh of this object and of all its kids: split the surfaces into triangles,
        /// give each corner its texture coordinate (with texrep and texoff) and normal (the face
        /// normal for flat shading, the average of the neighbouring faces within the crease angle
        /// for smooth shading).
        /// </summary>
        public virtual void organizeSurfaces()
        {
            buildMesh();

            foreach (AC3DObject kid in kids_)
            {
                kid.organizeSurfaces();
            }
        }

        private void buildMesh()
        {
            meshTriangles = null;

            // Triangles of all polygon surfaces (a fan for more than 3 references); the object
            // takes the material of its first one.
            List<int[]> triVerts = new List<int[]>();
            List<Vector2[]> triUVs = new List<Vector2[]>();
            List<bool> triSmooth = new List<bool>();

            foreach (AC3DSurface surf in surfaces)
            {
                if (triVerts.Count == 0)
                {
                    meshMaterial = surf.material;
                }

                int[] refs = surf.surfVerts;
                for (int i = 1; i + 1 < refs.Length; i++)
                {
                    int[] corners = { 0, i, i + 1 };
                    int[] tv = new int[3];
                    Vector2[] tuv = new Vector2[3];
                    for (int k = 0; k < 3; k++)
                    {
                        int c = corners[k];
                        tv[k] = refs[c];
                        tuv[k] = new Vector2(offt + rept * surf.textCoords[c][0], offp + repp * surf.textCoords[c][1]);
                    }
                    triVerts.Add(tv);
                    triUVs.Add(tuv);
                    triSmooth.Add(surf.shading);
                }
            }

            int triCount = triVerts.Count;
            if (triCount == 0)
            {
                return;
            }

            Vector3[] positions = new Vector3[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                positions[i] = new Vector3(vertices[i][0], vertices[i][1], vertices[i][2]);
            }

            // Face normals: the area weighted one and the unit one.
            Vector3[] faceCross = new Vector3[triCount];
            Vector3[] faceNormal = new Vector3[triCount];
            List<int>[] smoothFacesAt = new List<int>[positions.Length];
            for (int t = 0; t < triCount; t++)
            {
                int[] tv = triVerts[t];
                Vector3 a = positions[tv[0]];
                faceCross[t] = Vector3.Cross(positions[tv[1]] - a, positions[tv[2]] - a);
                faceNormal[t] = faceCross[t].normalized;

                if (triSmooth[t])
                {
                    for (int k = 0; k < 3; k++)
                    {
                        if (smoothFacesAt[tv[k]] == null)
                        {
                            smoothFacesAt[tv[k]] = new List<int>();
                        }
                        smoothFacesAt[tv[k]].Add(t);
                    }
                }
            }

            float cosCrease = Mathf.Cos(crease * Mathf.Deg2Rad) - 1E-5f;

            // Every corner of every triangle is a mesh vertex of its own.
            meshVertices = new Vector3[triCount * 3];
            meshUVs = new Vector2[triCount * 3];
            meshNormals = new Vector3[triCount * 3];
            meshTriangles = new int[triCount * 3];

            for (int t = 0; t < triCount; t++)
            {
                for (int k = 0; k < 3; k++)
                {
                    int vi = triVerts[t][k];
                    Vector3 normal = faceNormal[t];

                    if (triSmooth[t])
                    {
                        Vector3 sum = Vector3.zero;
                        foreach (int f in smoothFacesAt[vi])
                        {
                            if (Vector3.Dot(faceNormal[f], faceNormal[t]) >= cosCrease)
                            {
                                sum += faceCross[f];
                            }
                        }
                        normal = sum.normalized;
                    }

                    int index = t * 3 + k;
                    meshVertices[index] = positions[vi];
                    meshUVs[index] = triUVs[t][k];
                    meshNormals[index] = normal;
                    meshTriangles[index] = index;
                }
            }
        }

        /// <summary>
        /// Load the texture files of this object and of all its kids
        /// </summary>
        public virtual void preloadTextures()
        {
            loadTexture();

            foreach (AC3DObject kid in kids_)
            {
                kid.preloadTextures();
            }
        }

        /// <summary>
        /// The texture of this object, loaded on first use (null: none)
        /// </summary>
        internal Texture2D loadTexture()
        {
            if (textureLoaded)
            {
                return texture;
            }
            textureLoaded = true;

            if (textureFilename == null || textureFilename.Length == 0)
            {
                return null;
            }

            texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(Path.Combine(texturePath, textureFilename)));
            texture.name = textureFilename;
            return texture;
        }
    }
}
