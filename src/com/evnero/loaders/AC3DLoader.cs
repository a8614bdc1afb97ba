/*
 * Parses an AC3D text model file into an AC3DModel. load works out the texture directory and model
 * name from the path, opens the shared reader, checks the header, then scans the file line by
 * line. MATERIAL lines become materials numbered in order of appearance. An OBJECT line starts a
 * recursive descent through loadObject and loadSurface, which consume that object's lines and all
 * its children from the same reader. Surfaces are kept only as triangles, with quads split in two,
 * and coordinates are scaled by a static factor and can be mirrored for a left-handed system; any
 * exception during load is logged and turns into a null result.
 */
using System.IO;
using System.Collections;
using System;
using com.evnero.util;
using UnityEngine;
using com.evnero.loaders;

namespace com.evnero.loaders
{
    public class FileFormatException : Exception
    {
        public FileFormatException(string msg)
            : base(msg)
        {
        }
    }
    public class InvalidDataException : Exception
    {
        public InvalidDataException(string msg)
            : base(msg)
        {
        }
    }

    public class LoadFailedException : Exception
    {
        public LoadFailedException(string msg)
            : base(msg)
        {
        }
    }
}

namespace com.evnero.loaders.ac3d
{
    public class AC3DLoader
    {
        public static bool assetFlag = false;

        /// <summary>
        /// Shared by load and loadHeader: loadHeader reads the first line from this field, so load
        /// must assign it before calling loadHeader.
        /// </summary>
        private StreamReader reader;
        private AC3DModel model;
        /// <summary>
        /// Directory part of the model path, passed on to the model and to every object built by
        /// loadObject; it is empty when the path has no slash.
        /// </summary>
        private String texturePath;
        private String modelName = "model";
        /// <summary>
        /// When true, the world object is asked to preload its textures after loading; a failure
        /// there is logged and does not abort the load.
        /// </summary>
        public bool preloadTextures = true;

        public AC3DLoader()
        {
        }

        public static String startPath = "Assets";

        /// <summary>
        /// Load a model
        /// </summary>
        /// <param name="modelFilename">Name of file to load</param>
        /// <returns>Model</returns>
        public AC3DModel load(String modelFilename)
        {
            try
            {
                CVLog.log("AC3D Loader version 1.0.0  4/30/2012");

                // If the path has any forward slash, the last forward slash is used as the split
                // point even when a backslash comes later; otherwise the last backslash is used.
                int lastIndexOfBackSlash = modelFilename.LastIndexOf("\\");
                int lastIndexOfForwardSlash = modelFilename.LastIndexOf("/");
                texturePath = String.Empty;

                if (lastIndexOfForwardSlash >= 0)
                {
                    lastIndexOfBackSlash = lastIndexOfForwardSlash;
                }

                if (lastIndexOfBackSlash >= 0)
                {
                    texturePath = modelFilename.Substring(0, lastIndexOfBackSlash);
                    // Everything after the slash minus its last three characters becomes the name:
                    // "Assets/models/car.ac" gives texturePath "Assets/models" and modelName
                    // "car".
                    if (modelFilename.Length > lastIndexOfBackSlash + 1)
                    {
                        this.modelName = modelFilename.Substring(lastIndexOfBackSlash + 1);
                        this.modelName = this.modelName.Substring(0, modelName.Length - 3);
                    }
                }
                else
                {
                    // With no slash at all, the texture path stays empty and the name is the whole
                    // filename minus three characters, so "car.ac" gives "car".
                    this.modelName = modelFilename.Substring(0, modelFilename.Length - 3);
                }
                CVLog.log("Load file=" + modelFilename + " texturePath=" + texturePath + " modelName=" + modelName);
                 
                String data = String.Empty;
                reader = new StreamReader(modelFilename);
                int materialIndex = 0;

                model = new AC3DModel(texturePath);
                model.modelName = this.modelName;

                // Read and validate the header.
                AC3DHeader header = loadHeader();

                // loadHeader returns null only when the file has no first line; a non-AC3D header
                // throws instead and is caught below.
                if (header == null)
                {
                    reader.Close();
                    return model;
                }

                // Set the header for the model.
                model.header = header;

                // Read lines and respond accordingly.
                int lineNumber = 0;
                // data starts as String.Empty so the loop runs at least once; it ends after the
                // ReadLine that returns null at end of file.
                while (data != null)
                {
                    data = reader.ReadLine();

                    if (data != null)
                    {
                        lineNumber++;

                        // Only the first space-separated token decides what the line is; lines
                        // whose first token is neither MATERIAL nor OBJECT are skipped.
                        String token = new StringTokenizer(data, " ").nextToken();																	//E.g. material, object

                        if (token.Equals("MATERIAL"))
                        {
                            // The running index gives each material its position among MATERIAL
                            // lines, starting at 0, which is the number that surfaces refer to.
                            model.addMaterial(loadMaterial(data, materialIndex++));
                        }
                        else if (token.Equals("OBJECT"))
                        {
                            // loadObject consumes this object and all its descendants from the
                            // reader, so after it returns the loop continues with the line after
                            // the whole subtree.
                            AC3DObject obj = loadObject(data, reader);

                            // Only an object of type 0 (world) is kept; any other top-level object
                            // is logged and dropped, and a second world object replaces the first.
                            if (obj.type == 0)																//If it is the world object, add it to the model
                            {
                                obj.parent = null;
                                // These steps run only on the top-level world object, after its
                                // whole subtree has been read, so children are already attached
                                // when they run.
                                obj.adjustVertices();																			//Adjust vertices to their absolute locations
                                obj.organizeSurfaces();

                                try
                                {
                                    if (preloadTextures)
                                    {
                                        obj.preloadTextures();
                                    }
                                }
                                catch (Exception e)
                                {
                                    CVLog.log("AC3DLoader:load:preloadTextures exception=" + e);
                                }

                                model.worldObject = obj;
                            }
                            else
                            {
                                CVLog.log("AC3DLoader:load: Object before world object, object name=" + obj.name);
                            }
                        }
                    }
                    else
                    {
                        CVLog.log("AC3DLoader: load: model loaded: " + modelFilename);
                    }
                }

                reader.Close();
                return model;
            }
            catch (Exception e)
            {
                CVLog.log("AC3DLoader:load:Exception " + e); 
                CVLog.log(e.ToString());
                CVLog.log(e.StackTrace);

                // reader may be null here if the exception came before the StreamReader was
                // created, for example from the path handling above.
                if (reader != null)
                {
                    reader.Close();
                }

                return null;
            }
        }


        /// <summary>
        /// Load (and validate) the AC3D header
        /// </summary>
        /// <returns>Header for valid files, null otherwise</returns>
        private AC3DHeader loadHeader()
        {
            String line = reader.ReadLine();
            if (line == null)
            {
                return null;
            }

            String filetype = line.Substring(0, 4);
            String formatVersionString = line.Substring(4);

            int formatVersion = 1;
            try
            {
                // The text after the first four characters is read as hexadecimal, so a header
                // "AC3Db" gives version 11; if it does not parse, the version stays 1.
                formatVersion = Convert.ToInt32(formatVersionString, 16);
            }
            catch (Exception)
            {
            }

            if (!line.Substring(0, 4).Equals("AC3D"))
            {
                Console.WriteLine("AC3DLoader:load: File is not an AC3D file");
                Console.WriteLine("AC3DLoader:load: Header read: " + line);
                throw new FileFormatException("AC3DLoader:load: File is not an AC3D file");
            }

            Console.WriteLine("Found AC3D file of format version " + formatVersion);
            return new AC3DHeader(filetype, formatVersion);
        }

        /// <summary>
        /// Load a material definition entry
        /// </summary>
        public virtual AC3DMaterial loadMaterial(String data, int materialIndex)
        {
            String name;
            Color rgb;
            Color ambient;
            Color emissive;
            Color specular;
            float shininess;
            float transparency;
            StringTokenizer tokens = null;

            // Look for quotation marks to identify the name of the material. (Its optional)
            if (data.IndexOf("\"") >= 0)
            {
                // The name is the text between the first and second quote, which may contain
                // spaces; parsing then continues after the last quote on the line, where the first
                // token is rgb.
                name = data.Substring(data.IndexOf("\"") + 1);
                name = name.Substring(0, name.IndexOf("\""));
                data = data.Substring(data.LastIndexOf("\"") + 1);
                tokens = new StringTokenizer(data, " ");
                tokens.nextToken();
            }
            else
            {
                // Without quotes, the name is the second space-separated token and cannot contain
                // spaces.
                tokens = new StringTokenizer(data, " ");
                tokens.nextToken();					//Read past MATERIAL
                name = tokens.nextToken();
                tokens.nextToken();					//Read past rgb
            }

            // Get the diffuse values
            float r = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            float g = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            float b = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            rgb = new Color(r, g, b);			//Color is same as diffuse color

            // Get the ambient
            tokens.nextToken();					//Read past amb
            r = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            g = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            b = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            ambient = new Color(r, g, b);

            // Get the emissive
            tokens.nextToken();					//Read past emis
            r = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            g = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            b = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            emissive = new Color(r, g, b);

            // Get the specular
            tokens.nextToken();					//Read past spec
            r = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            g = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            b = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            specular = new Color(r, g, b);

            // Get the shininess
            tokens.nextToken();					//Read past shi
            shininess = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);

            // Get the transparency
            tokens.nextToken();					//Read past trans
            transparency = Convert.ToSingle(tokens.nextToken(), System.Globalization.CultureInfo.InvariantCulture);

            return new AC3DMaterial(materialIndex, name, rgb, ambient, emissive, specular, shininess, transparency);

        }


        /// <summary>
        /// Load an object
        /// </summary>
        public virtual AC3DObject loadObject(StreamReader reader)
        {
            String line = reader.ReadLine();
            return loadObject(line, reader);
        }

        /// <summary>
        /// Static, so a value set through scale applies to every loader and every later load, not
        /// only the current one.
        /// </summary>
        private static float scale_ = 1;

        public static float scale
        {
            get { return AC3DLoader.scale_; }
            set { AC3DLoader.scale_ = value; }
        }

        /// <summary>
        /// Reads the object's property lines until the kids line, building its vertices and
        /// triangle surfaces, then reads exactly the declared number of children recursively.
        /// </summary>
        public virtual AC3DObject loadObject(String line, StreamReader reader)
        {
            int type;
            String name = null;
            String textureFilename = null;
            // Defaults are an identity rotation, zero translation, texture repeat 1, offset 0 and
            // crease 45, used when the object has no matching line.
            float[] matrix = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            float[] translation = new float[3];
            float[][] vertices = new float[0][];
            float rept = 1;
            float repp = 1;
            float offt = 0;
            float offp = 0;
            float crease = 45;

            ArrayList surfaces = new ArrayList();

            StringTokenizer tokenizer = new StringTokenizer(line, " ");
            tokenizer.nextToken();									// Toss out "OBJECT"

            String val;
            String token = val = tokenizer.nextToken();

            // Type codes: world 0, poly 1, group 2, light 200; any other type throws
            // FileFormatException, which load turns into a null result.
            if (token.Equals("world"))
            {
                type = 0;
                name = "world";
            }
            else if (token.Equals("poly"))
            {
                type = 1;
            }
            else if (token.Equals("group"))
            {
                type = 2;
            }
            else if (token.Equals("light"))
            {
                type = 200;
            }
            else
            {
                throw new FileFormatException("Object type \"" + token + "\" is not valid");
            }

            // Each pass reads one line and dispatches on its first token; the loop ends only once
            // a line starting with kids has been read, and that tokenizer is reused below for the
            // child count.
            while (!val.Equals("kids"))
            {
                line = reader.ReadLine();
                tokenizer = new StringTokenizer(line);
                val = tokenizer.nextToken();
                if (val.Equals("name"))
                {
                    // A quoted name is taken between the first two quotes so it may contain
                    // spaces; an unquoted name is the next token.
                    if (line.IndexOf("\"") >= 0)
                    {
                        name = line.Substring(line.IndexOf("\"") + 1);
                        name = name.Substring(0, name.IndexOf("\""));
                        line = line.Substring(line.LastIndexOf("\"") + 1);
                        tokenizer = new StringTokenizer(line, " ");
                    }
                    else
                    {
                        name = tokenizer.nextToken();
                    }
                    if (name == null)
                    {
                        name = "temp-name";
                    }
                }
                else if (val.Equals("data"))
                {
                    // The line after a data line is read and ignored, so its contents never reach
                    // the dispatcher.
                    line = reader.ReadLine();
                }
                else if (val.Equals("texture"))
                {
                    // The token is expected to be a quoted filename; its first and last characters
                    // are cut off, so "wood.png" in quotes becomes wood.png.
                    textureFilename = tokenizer.nextToken();
                    textureFilename = textureFilename.Substring(1);		//Remove quotes
                    textureFilename = textureFilename.Substring(0, textureFilename.Length - 1);
                }
                else if (val.Equals("texoff"))
                {
                    offt = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                    offp = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (val.Equals("texrep"))
                {
                    rept = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                    repp = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (val.Equals("rot"))
                {
                    for (int i = 0; i < 9; i++)
                    {
                        matrix[i] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (val.Equals("loc"))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Location is scaled like the vertices, while the rotation values above
                        // are stored unscaled.
                        translation[i] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture) * scale;
                    }
                }
                else if (val.Equals("crease"))
                {
                    crease = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (val.Equals("url"))
                {
                    Console.WriteLine("AC3DLoader:load: url tag unsuported");
                }
                else if (val.Equals("numvert"))			//This is where it gets interesting
                {
                    // Reads number lines of x y z directly after this one; each coordinate is
                    // multiplied by scale, so with scale 0.5 a vertex 2 4 6 is stored as 1 2 3.
                    int number = Convert.ToInt32(tokenizer.nextToken());
                    vertices = RectangularArrays.ReturnRectangularFloatArray(number, 3);
                    for (int i = 0; i < number; i++)
                    {
                        line = reader.ReadLine();
                        tokenizer = new StringTokenizer(line, " ");
                        vertices[i][0] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture) * scale;
                        vertices[i][1] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture) * scale;
                        vertices[i][2] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture) * scale;
                    }
                }
                else if (val.Equals("numsurf"))			//This is where it gets really interesting
                {
                    // Surfaces that are lines, or have a vertex count other than 3 or 4, are
                    // dropped.
                    int number = Convert.ToInt32(tokenizer.nextToken());
                    for (int i = 0; i < number; i++)
                    {
                        AC3DSurface surf = loadSurface(reader);

                        if (surf.line == true)
                        {
                            // Decrementing both number and i keeps the count still to be read
                            // unchanged: with numsurf 2 and the first surface a line, number
                            // becomes 1 and i returns to 0, so exactly one more surface is read.
                            number--;
                            i--;
                        }
                        else
                        {
                            if (surf.vertexReferenceCount == 3)
                            {
                                surfaces.Add(surf);
                            }
                            else if (surf.vertexReferenceCount == 4)
                            {
                                //The surface consists of more the 3 sides, so we need to add copies of this surface
                                //to fill in all the data.
                                AC3DSurface tempsurf = surf.copy;
                                // A quad v0 v1 v2 v3 is split into the triangles v0 v1 v2 (in the
                                // copy) and v0 v2 v3 (reusing surf), with texture coordinates
                                // taken from the same corners; refs 4 5 6 7 give 4 5 6 and 4 6 7.
                                int[] tempData = new int[3];
                                float[][] tempTexData = RectangularArrays.ReturnRectangularFloatArray(3, 2);

                                tempData[0] = surf.surfVerts[0];
                                tempData[1] = surf.surfVerts[1];
                                tempData[2] = surf.surfVerts[2];

                                tempTexData[0][0] = surf.textCoords[0][0];
                                tempTexData[0][1] = surf.textCoords[0][1];
                                tempTexData[1][0] = surf.textCoords[1][0];
                                tempTexData[1][1] = surf.textCoords[1][1];
                                tempTexData[2][0] = surf.textCoords[2][0];
                                tempTexData[2][1] = surf.textCoords[2][1];

                                tempsurf.surfVerts = tempData;
                                tempsurf.textCoords = tempTexData;

                                tempData = new int[3];
                                tempTexData = RectangularArrays.ReturnRectangularFloatArray(3, 2);

                                tempData[0] = surf.surfVerts[0];
                                tempData[1] = surf.surfVerts[2];
                                tempData[2] = surf.surfVerts[3];
                                tempTexData[0][0] = surf.textCoords[0][0];
                                tempTexData[0][1] = surf.textCoords[0][1];
                                tempTexData[1][0] = surf.textCoords[2][0];
                                tempTexData[1][1] = surf.textCoords[2][1];
                                tempTexData[2][0] = surf.textCoords[3][0];
                                tempTexData[2][1] = surf.textCoords[3][1];

                                surf.surfVerts = tempData;
                                surf.textCoords = tempTexData;

                                surfaces.Add(tempsurf);
                                surfaces.Add(surf);
                            }
                            else
                            {
                                --number;
                                --i;
                            }
                        }
                    }
                }
            }

            // Mirroring for a left-handed system negates the z of the translation and the third
            // row of the rotation (elements 6 to 8).
            if (AC3DModel.convertLeftHanded)
            {
                translation[2] = -translation[2];
                matrix[6] = -matrix[6];
                matrix[7] = -matrix[7];
                matrix[8] = -matrix[8];
            }

            AC3DObject ac3dObject = new AC3DObject(type, name, textureFilename, texturePath, matrix, translation, vertices, rept, repp, offt, offp, crease);
            foreach (AC3DSurface objSurface in surfaces)
            {
                // The following is needed to get the order and the orientation right.
                if (AC3DModel.convertLeftHanded)
                {
                    //Swap vertices 1 and 2
                    int tmp = objSurface.surfVerts[0];
                    objSurface.surfVerts[0] = objSurface.surfVerts[1];
                    objSurface.surfVerts[1] = tmp;

                    //Swap the texture points to match the vertex 1 and 2 swap
                    float t1 = objSurface.textCoords[0][0];
                    float t2 = objSurface.textCoords[0][1];
                    objSurface.textCoords[0][0] = objSurface.textCoords[1][0];
                    objSurface.textCoords[0][1] = objSurface.textCoords[1][1];
                    objSurface.textCoords[1][0] = t1;
                    objSurface.textCoords[1][1] = t2;
                }

                ac3dObject.addSurface(objSurface);
            }

            if (type == 0)
            {
                name = "world";
                ac3dObject.parent = null;
            }

            if (val.Equals("kids"))
            {
                // The child count is the second token of the kids line; each child is read with
                // the same reader, so nested objects are consumed depth-first in file order.
                int kids = Convert.ToInt32(tokenizer.nextToken());
                for (int i = 0; i < kids; i++)
                {
                    AC3DObject kid = loadObject(reader);
                    ac3dObject.addObject(kid);
                }
            }
            else
            {
                throw new FileFormatException("\"" + val + "\" found where only a 'kids' should be");
            }

            return ac3dObject;
        }

        /// <summary>
        /// Reads a SURF line, an optional mat line, a refs line, then one line per reference with a
        /// vertex index and two texture coordinates; material stays -1 when there is no mat line.
        /// </summary>
        public virtual AC3DSurface loadSurface(StreamReader reader)
        {
            int type;
            bool twoSided;
            bool shading;
            int material = -1;
            int[] surfVerts;
            float[][] textCoords;

            String line = reader.ReadLine();
            StringTokenizer tokenizer = new StringTokenizer(line, " "); //"SURF 0x40"

            tokenizer.nextToken();		//Remove "SURF"
            // The flags token has its first two characters (the 0x) dropped and is read as hex;
            // the low 4 bits are the surface type, bit 4 is shading and bit 5 is two-sided, so
            // 0x12 gives type 2, shading on, one-sided.
            int flags = Convert.ToInt32(tokenizer.nextToken().Substring(2), 16);
            type = flags & 0x0F;
            shading = ((flags >> 4) & 0x01) == 1;
            twoSided = ((flags >> 5) & 0x01) == 1;

            line = reader.ReadLine();
            tokenizer = new StringTokenizer(line, " ");
            String data = tokenizer.nextToken();					//So we can trap for material
            if (data.Equals("mat"))
            {
                material = Convert.ToInt32(tokenizer.nextToken());
                line = reader.ReadLine();
                tokenizer = new StringTokenizer(line, " ");
                data = tokenizer.nextToken();
            }
            // The count is the second token of the refs line; which line that is depends on
            // whether a mat line was consumed above.
            int numref = Convert.ToInt32(tokenizer.nextToken());
            surfVerts = new int[numref];
            textCoords = RectangularArrays.ReturnRectangularFloatArray(numref, 2);
            for (int i = 0; i < numref; i++)
            {
                line = reader.ReadLine();
                tokenizer = new StringTokenizer(line, " ");
                data = tokenizer.nextToken();
                // This is an index into the object's vertex array, not a coordinate.
                surfVerts[i] = Convert.ToInt32(data);//(Vertex, not number)
                textCoords[i][0] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
                textCoords[i][1] = Convert.ToSingle(tokenizer.nextToken(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return new AC3DSurface(type, twoSided, shading, material, surfVerts, textCoords);
        }
    }
}

internal static class RectangularArrays
{
    /// <summary>
    /// Builds a jagged array of rows arrays, each with columns zero-filled floats; with rows 0 it
    /// returns an empty outer array.
    /// </summary>
    internal static float[][] ReturnRectangularFloatArray(int rows, int columns)
    {
        float[][] newArray = new float[rows][];
        for (int row = 0; row < rows; row++)
        {
            newArray[row] = new float[columns];
        }

        return newArray;
    }
}
