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

        private int type;
        private bool twoSided;
        private bool shading_;
        private int material_;
        private int[] surfVerts_;
        private float[][] textCoords_;

        /// <summary>
        /// Create a surface
        /// </summary>
        /// <param name="type">Low nibble of the SURF flags: 0 polygon, 1 closed line, 2 line</param>
        /// <param name="twoSided">Two-sided surface</param>
        /// <param name="shading">Smooth shading (flat when false)</param>
        /// <param name="material">Index of the material, in the order the materials were read (-1: none)</param>
        /// <param name="surfVerts">Indices of the object's vertices</param>
        /// <param name="textCoords">Texture coordinates (u, v) of each vertex reference</param>
        public AC3DSurface(int type, bool twoSided, bool shading, int material, int[] surfVerts, float[][] textCoords)
        {
            this.type = type;
            this.twoSided = twoSided;
            this.shading_ = shading;
            this.material_ = material;
            this.surfVerts_ = surfVerts;
            this.textCoords_ = textCoords;
        }

        /// <summary>
        /// True for a closed line or a line, which are not drawn as faces
        /// </summary>
        public virtual bool line
        {
            get
            {
                return type == CLOSED_LINE || type == LINE;
            }
        }

        /// <summary>
        /// True for smooth shading, false for flat shading
        /// </summary>
        public virtual bool shading
        {
            get
            {
                return shading_;
            }
        }

        public virtual int material
        {
            get
            {
                return material_;
            }
        }

        public virtual int vertexReferenceCount
        {
            get
            {
                return surfVerts_.Length;
            }
        }

        public virtual int[] surfVerts
        {
            get
            {
                return surfVerts_;
            }
            set
            {
                surfVerts_ = value;
            }
        }

        public virtual float[][] textCoords
        {
            get
            {
                return textCoords_;
            }
            set
            {
                textCoords_ = value;
            }
        }

        /// <summary>
        /// A copy of this surface (the loader then gives it its own vertex and texture coordinate arrays)
        /// </summary>
        public virtual AC3DSurface copy
        {
            get
            {
                return new AC3DSurface(type, twoSided, shading_, material_, surfVerts_, textCoords_);
            }
        }
    }
}
