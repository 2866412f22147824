/*
 * Wraps a shader program built from Simple.vert and MaxMipMap.frag that reads one heightfield
 * texture. The constructor looks up its locations, UseProgram makes it current and sends a 2D
 * size, a level number and the texture on unit 0, and UnUseProgram clears the program and that
 * unit again.
 */
using System;
using OpenGL4NET;
using System.IO;

namespace LORRARO
{
    public class MaxMipMapProgram : ShaderProgram
    {
        public MaxMipMapProgram() : base("MaxMipMap", File.ReadAllText("Simple.vert"), File.ReadAllText("MaxMipMap.frag"))
        {

            Console.WriteLine(log);

            sizeLoc = gl.GetUniformLocation(id, "size");
            levelLoc = gl.GetUniformLocation(id, "level");
            textureHeightFieldLoc = gl.GetUniformLocation(id, "heightfield");

            vertexLoc = gl.GetAttribLocation(id, "vertex");
        }

        public int sizeLoc { get; protected set; }
        public int levelLoc { get; protected set; }
        public int textureHeightFieldLoc { get; protected set; }
        public int vertexLoc { get; protected set; }


        public void UseProgram(uint fragColor, int sizeX, int sizeY, int level, uint textureHeightField)
        {
            // Making the program current first ensures the uniform writes that follow land on it.
            gl.UseProgram(id);

            gl.BindFragDataLocation(id, fragColor, "fragColor");

            gl.Uniform2i(sizeLoc, sizeX, sizeY);
            gl.Uniform1i(levelLoc, level);

            gl.ActiveTexture((uint)TextureUnit.Texture0);
            gl.BindTexture((uint)TextureTarget.Texture2D, textureHeightField);
            // The sampler value 0 must match the Texture0 unit selected just above.
            gl.Uniform1i(textureHeightFieldLoc, 0);
        }

        public void UnUseProgram()
        {
            gl.UseProgram(0);

            gl.ActiveTexture((uint)TextureUnit.Texture0);
            gl.BindTexture((uint)TextureTarget.Texture2D, 0);
        }
    }

}
