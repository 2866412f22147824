/*
 * Wraps a shader program built from HeightfieldRaytrace.vert and HeightfieldRaytrace.frag. The
 * constructor looks up every uniform and attribute location once. UseProgram then makes the
 * program current and uploads matrices, sizes, four textures, the public material fields and the
 * light arrays through those locations. The public fields carry settings between frames and are
 * read only inside UseProgram, so edits take effect on its next call. UnUseProgram clears the
 * current program and unbinds the same four texture units, so the two calls are meant to be
 * paired.
 */
using System;
using OpenGL4NET;
using System.IO;

namespace LORRARO
{
    public class HeightfieldRaytraceProgram : ShaderProgram
    {
        /// <summary>
        /// The shader sources are read with relative paths, so they resolve against the process's
        /// current directory; a missing file throws before the base constructor runs.
        /// </summary>
        public HeightfieldRaytraceProgram() : base("HeightfieldRaytrace", File.ReadAllText("HeightfieldRaytrace.vert"), File.ReadAllText("HeightfieldRaytrace.frag"))
        {
            Console.WriteLine(log);

            // Each lookup returns -1 when the name is not an active uniform in the linked program,
            // and OpenGL ignores uniform writes to location -1, so a misspelled or unused name
            // fails silently later.
            MVPMatrixLoc = gl.GetUniformLocation(id, "MVPMatrix");
            ModelMatrixLoc = gl.GetUniformLocation(id, "ModelMatrix");
            ModelMatrixITLoc = gl.GetUniformLocation(id, "ModelMatrixIT");
            eyePosMsLoc = gl.GetUniformLocation(id, "eyePosMs");

            // Attribute lookups follow the same rule and return -1 for an unknown or inactive
            // name.
            vertexLoc = gl.GetAttribLocation(id, "vertex");

            textureHeightFieldLoc = gl.GetUniformLocation(id, "heightfield");
            textureMaxMipMapLoc = gl.GetUniformLocation(id, "maxMipMap");
            textureNormalsLoc = gl.GetUniformLocation(id, "textureNormals");
            mipMapSizeLoc = gl.GetUniformLocation(id, "mipMapSize");
            textureSkyboxLoc = gl.GetUniformLocation(id, "skybox");
            minLevelDLoc = gl.GetUniformLocation(id, "minLevelD");

            visBordersLoc = gl.GetUniformLocation(id, "visBorders");
            zScaleLoc = gl.GetUniformLocation(id, "zScale");
            heightfieldOffsetLoc = gl.GetUniformLocation(id, "heightfieldOffset");
            heightfieldScaleLoc = gl.GetUniformLocation(id, "heightfieldScale");
            reflectionBlurrynessLoc = gl.GetUniformLocation(id, "reflectionBlurryness");
            reflectionColLoc = gl.GetUniformLocation(id, "reflectionCol");
            ambientColLoc = gl.GetUniformLocation(id, "ambientCol");
            shininessLoc = gl.GetUniformLocation(id, "shininess");
            colorBaseLoc = gl.GetUniformLocation(id, "colorBase");
            colorFromHeightLoc = gl.GetUniformLocation(id, "colorFromHeight");

            lightCountLoc = gl.GetUniformLocation(id, "lightCount");
            lightPosLoc = gl.GetUniformLocation(id, "lightPos");
            lightDiffuseColLoc = gl.GetUniformLocation(id, "lightDiffuseCol");
            lightSpecularColLoc = gl.GetUniformLocation(id, "lightSpecularCol");
        }

        /// <summary>
        /// Set once in the constructor; the protected setters let subclasses replace a location.
        /// </summary>
        public int MVPMatrixLoc { get; protected set; }
        public int ModelMatrixLoc { get; protected set; }
        public int ModelMatrixITLoc { get; protected set; }
        public int eyePosMsLoc { get; protected set; }

        public int vertexLoc { get; protected set; }

        public int textureHeightFieldLoc { get; protected set; }
        public int textureMaxMipMapLoc { get; protected set; }
        public int textureNormalsLoc { get; protected set; }
        public int mipMapSizeLoc { get; protected set; }
        public int textureSkyboxLoc { get; protected set; }
        public int minLevelDLoc { get; protected set; }

        public int visBordersLoc { get; protected set; }
        public int zScaleLoc { get; protected set; }
        public int heightfieldOffsetLoc { get; protected set; }
        public int heightfieldScaleLoc { get; protected set; }
        public int reflectionBlurrynessLoc { get; protected set; }
        public int reflectionColLoc { get; protected set; }
        public int ambientColLoc { get; protected set; }
        public int shininessLoc { get; protected set; }
        public int colorBaseLoc { get; protected set; }
        public int colorFromHeightLoc { get; protected set; }

        public int lightCountLoc { get; protected set; }
        public int lightPosLoc { get; protected set; }
        public int lightDiffuseColLoc { get; protected set; }
        public int lightSpecularColLoc { get; protected set; }

        /// <summary>
        /// Fixes both the length of the three light arrays and the element count UseProgram uploads
        /// for each of them.
        /// </summary>
        public const int MaxLightCount = 2;

        /// <summary>
        /// ReflectionBlurryness starts at 0; each of these values is sent unchanged to the uniform
        /// of matching name on every UseProgram call.
        /// </summary>
        public float ReflectionBlurryness;
        public float HeightfieldOffset = 0.25f;
        public float HeightfieldScale = 0.75f;
        public Vector3f ReflectionCol = new Vector3f(0.4f, 0.4f, 0.4f);
        public Vector3f AmbientCol = new Vector3f(0.0f, 0.0f, 0.0f);
        public float Shininess = 1.0f;
        public Vector3f ColorBase = new Vector3f(0.0f, 0.0f, 0.0f);
        public float ColorFromHeight = 1.0f;
        public bool VisBorders = true;

        /// <summary>
        /// LightCount is sent on its own, while all MaxLightCount entries of each array are
        /// uploaded regardless, so entries past LightCount still reach the shader.
        /// </summary>
        public int LightCount = 1;
        public Vector3f[] LightPos = new Vector3f[MaxLightCount];
        public Vector3f[] LightDiffuseCol = new Vector3f[MaxLightCount];
        public Vector3f[] LightSpecularCol = new Vector3f[MaxLightCount];

        /// <summary>
        /// fragColor is the color output number bound to the shader output named fragColor. The mip
        /// sizes and level counts are forwarded as given, and minLevel also gates the border flag.
        /// </summary>
        public void UseProgram(uint fragColor, ref Matrixf projection, ref Matrixf viewMatrix, ref Matrixf modelMatrix, Vector3f eyePosMs, uint textureHeightField, uint textureMaxMipMap, uint textureNormals, int maxMipSizeX, int maxMipSizeY, int maxMipLevels, int minLevel, uint textureSkybox)
        {
            // The program must be current before the uniform writes below, because glUniform calls
            // target the current program.
            gl.UseProgram(id);

            gl.BindFragDataLocation(id, fragColor, "fragColor");
            
            // Multiplies the projection matrix by the view matrix and then by the model matrix,
            // giving the single matrix used to transform vertices.
            Matrixf mvpMatrix = projection;
            mvpMatrix.Mult(ref viewMatrix);
            mvpMatrix.Mult(ref modelMatrix);
            gl.UniformMatrix4fv(MVPMatrixLoc, 1, false, ref mvpMatrix);
            gl.UniformMatrix4fv(ModelMatrixLoc, 1, false, ref modelMatrix);
            Matrixf modelTransform = modelMatrix;
            // The inverse transpose of the model matrix is the standard matrix for carrying
            // normals when the model has non-uniform scale; modelTransform is what the zScale
            // computation below reads.
            modelMatrix.Invert();
            modelMatrix.Transpose();
            gl.UniformMatrix4fv(ModelMatrixITLoc, 1, false, ref modelMatrix);

            gl.Uniform3f(eyePosMsLoc, eyePosMs.x, eyePosMs.y, eyePosMs.z);

            // Packs the x size, the y size and the level count into one ivec3 uniform.
            gl.Uniform3i(mipMapSizeLoc, maxMipSizeX, maxMipSizeY, maxMipLevels);
            gl.Uniform1i(minLevelDLoc, minLevel);

            // Borders are enabled only when the flag is set and minLevel is not negative; for
            // example, VisBorders true with minLevel -1 sends 0.
            gl.Uniform1i(visBordersLoc, (VisBorders && minLevel >= 0) ? 1 : 0);
            // zScale is the length of the transformed map diagonal divided by the length of a
            // transformed unit height step, both through the model transform without its
            // translation. Example: with identity scaling and a 512 x 512 map it is sqrt(512^2 +
            // 512^2) / 1, about 724.1.
            Vector3f origin = modelTransform.TransformPos(Vector3f.Zero);
            double zScale = Math.Sqrt((modelTransform.TransformPos(new Vector3f(maxMipSizeX, 0.0f, 0.0f)) - origin).LengthSquared()
                             + (modelTransform.TransformPos(new Vector3f(0.0f, maxMipSizeY, 0.0f)) - origin).LengthSquared()) 
                            / (modelTransform.TransformPos(new Vector3f(0.0f, 0.0f, 1.0f)) - origin).Length;
            gl.Uniform1f(zScaleLoc, (float)zScale);

            // Each texture gets its own unit, and the integer written to each sampler uniform must
            // equal that unit's index (0 to 3); the skybox sits on unit 3 under the cube map
            // target.
            gl.ActiveTexture((uint)TextureUnit.Texture0);
            gl.BindTexture((uint)TextureTarget.Texture2D, textureHeightField);
            gl.Uniform1i(textureHeightFieldLoc, 0);
            gl.ActiveTexture((uint)TextureUnit.Texture1);
            gl.BindTexture((uint)TextureTarget.Texture2D, textureMaxMipMap); 
            gl.Uniform1i(textureMaxMipMapLoc, 1);
            gl.ActiveTexture((uint)TextureUnit.Texture2);
            gl.BindTexture((uint)TextureTarget.Texture2D, textureNormals);
            gl.Uniform1i(textureNormalsLoc, 2);
            gl.ActiveTexture((uint)TextureUnit.Texture3);
            gl.BindTexture((uint)TextureTarget.TextureCubeMap, textureSkybox);
            gl.Uniform1i(textureSkyboxLoc, 3);

            gl.Uniform1f(heightfieldOffsetLoc, HeightfieldOffset);
            gl.Uniform1f(heightfieldScaleLoc, HeightfieldScale);
            gl.Uniform1f(reflectionBlurrynessLoc, ReflectionBlurryness);
            gl.Uniform3f(reflectionColLoc, ReflectionCol.x, ReflectionCol.y, ReflectionCol.z);
            gl.Uniform3f(ambientColLoc, AmbientCol.x, AmbientCol.y, AmbientCol.z);
            gl.Uniform1f(shininessLoc, Shininess);
            gl.Uniform3f(colorBaseLoc, ColorBase.x, ColorBase.y, ColorBase.z);
            gl.Uniform1f(colorFromHeightLoc, ColorFromHeight);

            gl.Uniform1i(lightCountLoc, LightCount);
            gl.Uniform3fv(lightPosLoc, MaxLightCount, LightPos);
            gl.Uniform3fv(lightDiffuseColLoc, MaxLightCount, LightDiffuseCol);
            gl.Uniform3fv(lightSpecularColLoc,MaxLightCount, LightSpecularCol);
        }

        /// <summary>
        /// Unbinds each unit under the same target UseProgram used; the cube map on unit 3 has to
        /// be cleared through TextureCubeMap, because binding 0 to Texture2D would leave it bound.
        /// Texture3 remains the active unit afterwards.
        /// </summary>
        public void UnUseProgram()
        {
            gl.UseProgram(0);

            gl.ActiveTexture((uint)TextureUnit.Texture0);
            gl.BindTexture((uint)TextureTarget.Texture2D, 0);
            gl.ActiveTexture((uint)TextureUnit.Texture1);
            gl.BindTexture((uint)TextureTarget.Texture2D, 0);
            gl.ActiveTexture((uint)TextureUnit.Texture2);
            gl.BindTexture((uint)TextureTarget.Texture2D, 0);
            gl.ActiveTexture((uint)TextureUnit.Texture3);
            gl.BindTexture((uint)TextureTarget.TextureCubeMap, 0);
        }
    }
}
