// An AC3D model as read by AC3DLoader: its header, its materials and its world object with all
// the other objects below it. createGameObject builds the Unity objects of the model: one
// GameObject per AC3D object, nested as in the file, with a mesh and a material for the objects
// that have faces.
using System;
using System.Collections;
using UnityEngine;

namespace com.evnero.loaders.ac3d
{
    public class AC3DModel
    {
        /// <summary>
        /// AC3D uses right-handed coordinates and Unity left-handed ones: when true the model is
        /// mirrored in z while loading.
        /// </summary>
        public static bool convertLeftHanded = true;

        public String modelName;
        public AC3DHeader header;
        public AC3DObject worldObject;

        /// <summary>
        /// Object name to GameObject for every object made by the last createGameObject call
        /// (on duplicate names the first object wins)
        /// </summary>
        public Hashtable ht = new Hashtable();

        private ArrayList materials = new ArrayList();

        /// <summary>
        /// Create an empty model
        /// </summary>
        /// <param name="texturePath">Folder of the model file (its objects load their textures from it)</param>
        public AC3DModel(String texturePath)
        {
        }

        /// <summary>
        /// Add a material; surfaces refer to materials by the order they were added (from 0)
        /// </summary>
        public virtual void addMaterial(AC3DMaterial material)
        {
            materials.Add(material);
        }

        /// <summary>
        /// Build the GameObjects of the model. The world object becomes the returned root; every
        /// other object becomes a child of its parent's GameObject with the same name, placed and
        /// turned as in the file, its mesh in its own frame (the loaded vertices are absolute).
        /// </summary>
        /// <returns>Root GameObject</returns>
        public virtual GameObject createGameObject()
        {
            ht = new Hashtable();
            return createGameObject(worldObject, null);
        }

        private GameObject createGameObject(AC3DObject obj, Transform parent)
        {
            String goName = obj.name;
            if (goName == null)
            {
                goName = defaultName(obj.type);
            }

            GameObject go = new GameObject(goName);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            go.transform.localPosition = obj.location;
            go.transform.localRotation = obj.localRotation;
            go.transform.localScale = Vector3.one;

            if (!ht.ContainsKey(goName))
            {
                ht.Add(goName, go);
            }

            if (obj.meshTriangles != null && obj.meshTriangles.Length > 0)
            {
                Mesh mesh = new Mesh();
                mesh.name = goName;
                Vector3[] vertices = new Vector3[obj.meshVertices.Length];
                Vector3[] normals = new Vector3[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i] = go.transform.InverseTransformPoint(obj.meshVertices[i]);
                    normals[i] = go.transform.InverseTransformDirection(obj.meshNormals[i]);
                }
                mesh.vertices = vertices;
                mesh.uv = (Vector2[])obj.meshUVs.Clone();
                mesh.normals = normals;
                mesh.triangles = (int[])obj.meshTriangles.Clone();
                mesh.RecalculateBounds();

                MeshFilter filter = go.AddComponent<MeshFilter>();
                filter.sharedMesh = mesh;

                MeshRenderer renderer = go.AddComponent<MeshRenderer>();
                renderer.sharedMaterial = getMaterial(obj.meshMaterial, obj.loadTexture());
            }

            foreach (AC3DObject kid in obj.kids)
            {
                createGameObject(kid, go.transform);
            }

            return go;
        }

        /// <summary>
        /// Unity material for a material index and texture
        /// </summary>
        private Material getMaterial(int index, Texture2D texture)
        {
            Material mat;
            if (index >= 0 && index < materials.Count)
            {
                mat = ((AC3DMaterial)materials[index]).GetMaterial();
                mat.name = "material" + index;
            }
            else
            {
                mat = new Material(Shader.Find("Diffuse"));
                mat.name = "default";
            }

            if (texture != null)
            {
                mat.mainTexture = texture;
            }
            return mat;
        }

        private static String defaultName(int type)
        {
            switch (type)
            {
                case AC3DObject.WORLD:
                    return "world";
                case AC3DObject.POLY:
                    return "poly";
                case AC3DObject.GROUP:
                    return "group";
                case AC3DObject.LIGHT:
                    return "light";
                default:
                    return "object";
            }
        }
    }
}
