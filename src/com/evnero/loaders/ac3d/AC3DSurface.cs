// One AC3D surface (a SURF entry): its type (polygon, closed line or line), the flags for smooth
// shading and two sides, its material index and its vertex references with their texture
// coordinates.
using System;

namespace com.evnero.loaders.ac3d
{
    public class AC3DSurface
    {
        public const int CLOSED_LINE = 1;
        public const int LINE = 2;

        private int type_Renamed;
        private bool twoSided_Renamed;
        private bool shading_Renamed;
        private int material_Renamed;
        private int[] surfVerts_Renamed;
        private float[][] textCoords_Renamed;

        /// <summary>
        /// Create a surface
        /// </summary>
        /// <param name="type">Low nibble of the SURF flags: 0 polygon, 1 closed line, 2 line</param>
        /// <param name="suf2">Two-sided surface</param>
        /// <param name="shading">Smooth shading (flat when false)</param>
        /// <param name="material">Index of the material, in the order the materials were read (-1: none)</param>
        /// <param name="surfVerts">Indices of the object's vertices</param>
        /// <param name="textCoords">Texture coordinates (u, v) of each vertex reference</param>
        public AC3DSurface(int type, bool suf2, bool shading, int material, int[] surfVerts, float[][] textCoords)
        {
            this.type_Renamed = type;
            this.twoSided_Renamed = suf2;
            this.shading_Renamed = shading;
            this.material_Renamed = material;
            this.surfVerts_Renamed = surfVerts;
            this.textCoords_Renamed = textCoords;
        }

        /// <summary>
        /// True for a closed line or a line, which are not drawn as faces
        /// </summary>
        public virtual bool line
        {
            get
            {
                return type_Renamed == CLOSED_LINE || type_Renamed == LINE;
            }
        }

        /// <summary>
        /// True for smooth shading, false for flat shading
        /// </summary>
        public virtual bool shading
        {
            get
            {
                return shading_Renamed;
            }
        }

        public virtual int material
        {
            get
            {
                return material_Renamed;
            }
        }

        public virtual int vertexReferenceCount
        {
            get
            {
                return surfVerts_Renamed.Length;
            }
        }

        public virtual int[] surfVerts
        {
            get
            {
                return surfVerts_Renamed;
            }
            set
            {
                surfVerts_Renamed = value;
            }
        }

        public virtual float[][] textCoords
        {
            get
            {
                return textCoords_Renamed;
            }
            set
            {
                textCoords_Renamed = value;
            }
        }

        /// <summary>
        /// A copy of this surface (the loader then gives it its own vertex and texture coordinate arrays)
        /// </summary>
        public virtual AC3DSurface copy
        {
            get
            {
                return new AC3DSurface(type_Renamed, twoSided_Renamed, shading_Renamed, material_Renamed, surfVerts_Renamed, textCoords_Renamed);
            }
        }
    }
}
