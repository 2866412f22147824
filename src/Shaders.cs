/*
 * Wraps the post-processing and skybox shader programs. Each class reads its shader sources from
 * files in the working directory, lets the base class compile and link them, prints the link log,
 * then caches the attribute and uniform locations it needs. A draw is bracketed by UseProgram,
 * which activates the program, binds input textures to fixed texture units and uploads uniforms,
 * and UnUseProgram, which unbinds the program and those textures. Construction and use both need a
 * current GL context.
 */
using System;
using System.Diagnostics;
using System.IO;

using OpenGL4NET;

namespace LORRARO
{
	////////////////////////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// GaussianBlurProgram Shader Program.
	/// </summary>
	public class GaussianBlurProgram : ShaderProgram
	{
		/// <summary>
		/// Largest number of one-sided weights; taps beyond tapCount stay zero, but the full array
		/// is uploaded.
		/// </summary>
		const int maxTaps = 41;

		/// <summary>
		/// Builds the program.
		/// </summary>
		public GaussianBlurProgram ()
			: base("GaussianBlur", System.IO.File.ReadAllText("Simple.vert"), System.IO.File.ReadAllText("GaussianBlur.frag"))
		{
			// Link problems are only printed and construction continues, so locations can come
			// back -1, which later glUniform calls ignore.
			Console.WriteLine (this.log);
			vertexLoc = gl.GetAttribLocation (id, "vertex");
			sizeLoc = gl.GetUniformLocation (id, "size");

			textureInputLoc = gl.GetUniformLocation (id, "textureInput");
			tapsLoc = gl.GetUniformLocation (id, "taps");
			tapCountLoc = gl.GetUniformLocation (id, "tapCount");
			dirLoc = gl.GetUniformLocation (id, "dir");
			normalizeResultLoc = gl.GetUniformLocation (id, "normalizeResult");
		}

		public int sizeLoc { get; protected set; }
		public int textureInputLoc { get; protected set; }
		public int vertexLoc { get; protected set; }
		public int tapsLoc { get; protected set; }
		public int tapCountLoc { get; protected set; }
		public int dirLoc { get; protected set; }
		public int normalizeResultLoc { get; protected set; }

		////////////////////////////////////////////////////////////////////////////////////////////////////

		public float Gaussian (double v, double sigma)
		{
			// Computes the unnormalized Gaussian exp(-v²/2σ²). The NaN case is 0/0 at v = 0 with
			// sigma 0, where the centre weight is taken as 1. For example, v = 1 and sigma = 2
			// give exp(-0.125) ≈ 0.8825.
			v /= sigma;
			if (Double.IsNaN (v))
				return 1.0f;
			return (float)Math.Exp (-0.5 * v * v);
		}

		public void UseProgram (uint fragColor, int sizeX, int sizeY, uint textureInput, Vector2f dir, bool normalize, float sigma, float support = 1.0f)
		{
			// Number of one-sided taps, centre included. Sigma 2 with support 1 gives ceil(2) + 1
			// = 3; sigma 0 gives 1, a pass-through kernel of weight 1.
			int tapCount = (int)Math.Ceiling (sigma * support) + 1;
			// Any sigma·support above 40 trips this assertion, since 41 is the most the taps array
			// holds.
			Trace.Assert (tapCount <= maxTaps);

			float [] taps = new float [maxTaps];
			float sum = 0;
			for (int i = 0; i < tapCount; i++)
			{
				taps [i] = Gaussian (i, sigma);
				// Weights at offsets ±i are applied on both sides, so every tap but the centre
				// counts twice in the total. For sigma 2: 1 + 2·0.8825 + 2·0.6065 ≈ 3.978.
				sum += taps [i] * (i == 0 ? 1 : 2);
			}

			for (int i = 0; i < tapCount; i++)
			{
				// After dividing, the mirrored kernel sums to 1 (0.2514 + 2·0.2218 + 2·0.1525 for
				// sigma 2), so blurring keeps overall brightness.
				taps [i] /= sum;
			}
			
			gl.UseProgram (id);
			// Maps the shader output named fragColor to the colour number the caller passes.
			gl.BindFragDataLocation (id, fragColor, "fragColor");

			gl.Uniform2i (sizeLoc, sizeX, sizeY);

			// The input is sampled from texture unit 0, which UnUseProgram later unbinds.
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, textureInput);
			gl.Uniform1i (textureInputLoc, 0);
			gl.Uniform1fv (tapsLoc, maxTaps, taps);
			gl.Uniform1i (tapCountLoc, tapCount);
			// Dividing by the size turns a step in pixels into a step in texture coordinates; dir
			// (1, 0) on a 512-wide target gives 1/512.
			gl.Uniform2f (dirLoc, dir.x / sizeX, dir.y / sizeY);
			gl.Uniform1i (normalizeResultLoc, normalize ? 1 : 0);
		}

		public void UnUseProgram ()
		{
			gl.UseProgram (0);
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, 0);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Vignetting Shader Program.
	/// </summary>
	public class VignettingProgram : ShaderProgram
	{
		/// <summary>
		/// Builds the program.
		/// </summary>
		public VignettingProgram ()
			: base("Vignetting", System.IO.File.ReadAllText("Simple.vert"), System.IO.File.ReadAllText("Vignetting.frag"))
		{
			Console.WriteLine (this.log);
			sizeLoc = gl.GetUniformLocation (id, "size");
			vertexLoc = gl.GetAttribLocation (id, "vertex");
			textureLoc = gl.GetUniformLocation (id, "tex");
			hScaleLoc = gl.GetUniformLocation (id, "hScale");
		}
		
		public int sizeLoc { get; protected set; }
		public int vertexLoc { get; protected set; }
		public int textureLoc { get; protected set; }
		public int grainTextureLoc { get; protected set; }
		public int timeLoc { get; protected set; }
		public int hScaleLoc { get; protected set; }

		/// <summary>
		/// Uploaded on every UseProgram call, so changes take effect at the next draw.
		/// </summary>
		public float HScale = 1;

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void UseProgram (uint fragColor, uint texture, int sizeX, int sizeY)
		{
			gl.UseProgram (id);
			gl.BindFragDataLocation (id, fragColor, "fragColor");
			
			gl.Uniform2i (sizeLoc, sizeX, sizeY);
			
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, texture);
			gl.Uniform1i (textureLoc, 0);
			gl.Uniform1f (hScaleLoc, HScale);
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void UnUseProgram ()
		{
			gl.UseProgram (0);
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, 0);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// FilmGrain Shader Program.
	/// </summary>
	public class FilmGrainProgram : ShaderProgram
	{
		/// <summary>
		/// Builds the program.
		/// </summary>
		public FilmGrainProgram ()
			: base("FilmGrain", System.IO.File.ReadAllText("Simple.vert"), System.IO.File.ReadAllText("Filmgrain.frag"))
		{
			Console.WriteLine (this.log);
			sizeLoc = gl.GetUniformLocation (id, "size");
			vertexLoc = gl.GetAttribLocation (id, "vertex");
			textureLoc = gl.GetUniformLocation (id, "tex");
			grainTextureLoc = gl.GetUniformLocation (id, "grainTex");
			timeLoc = gl.GetUniformLocation (id, "time");
			grainScaleLoc = gl.GetUniformLocation (id, "grainScale");
			saturationLoc = gl.GetUniformLocation (id, "saturation");
			brightnessLoc = gl.GetUniformLocation (id, "brightness");
		}

		public int sizeLoc { get; protected set; }
		public int vertexLoc { get; protected set; }
		public int textureLoc { get; protected set; }
		public int grainTextureLoc { get; protected set; }
		public int timeLoc { get; protected set; }
		public int grainScaleLoc { get; protected set; }
        public int saturationLoc { get; protected set; }
        public int brightnessLoc { get; protected set; }
        /// <summary>
        /// Public settings copied into the uniforms by each UseProgram call.
        /// </summary>
        public float GrainScale = 0;
		public float Saturation = 1;
        public float Brightness = 1;

		////////////////////////////////////////////////////////////////////////////////////////////////////

		public void UseProgram (uint fragColor, uint texture, uint grainTexture, long t, int sizeX, int sizeY)
		{
			gl.UseProgram (id);
			gl.BindFragDataLocation (id, fragColor, "fragColor");
			
			gl.Uniform2i (sizeLoc, sizeX, sizeY);
			
			// The image goes to unit 0 and the grain texture to unit 1; the sampler uniforms
			// receive the unit numbers, not the texture names.
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, texture);
			gl.Uniform1i (textureLoc, 0);
			
			gl.ActiveTexture (gl.TEXTURE1);
			gl.BindTexture (gl.TEXTURE_2D, grainTexture);
			gl.Uniform1i (grainTextureLoc, 1);
			
			// Casting the long time to int keeps only its low 32 bits, since the conversion is
			// unchecked by default.
			gl.Uniform1i (timeLoc, (int)t);
			gl.Uniform1f (grainScaleLoc, GrainScale);
			gl.Uniform1f (saturationLoc, Saturation);
            gl.Uniform1f(brightnessLoc, Brightness);
        }

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void UnUseProgram ()
		{
			// Both units used by UseProgram are cleared; unit 1 is left active afterwards.
			gl.UseProgram (0);
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, 0);
			gl.ActiveTexture (gl.TEXTURE1);
			gl.BindTexture (gl.TEXTURE_2D, 0);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// HeightfieldNormals Shader Program.
	/// </summary>
	public class HeightfieldNormalsProgram : ShaderProgram
	{
		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// Builds the program.
		/// </summary>
		public HeightfieldNormalsProgram ()
			: base("HeightfieldNormals", System.IO.File.ReadAllText("Simple.vert"), System.IO.File.ReadAllText("HeightfieldNormals.frag"))
		{
			Console.WriteLine (this.log);
			sizeLoc = gl.GetUniformLocation (id, "size");
			textureHeightFieldLoc = gl.GetUniformLocation (id, "heightfield");
			vertexLoc = gl.GetAttribLocation (id, "vertex");
		}
		
		public int sizeLoc { get; protected set; }
		public int textureHeightFieldLoc { get; protected set; }
		public int vertexLoc { get; protected set; }
		
		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void UseProgram (uint fragColor, int sizeX, int sizeY, uint textureHeightField)
		{
			gl.UseProgram (id);
			gl.BindFragDataLocation (id, fragColor, "fragColor");
			
			gl.Uniform2i (sizeLoc, sizeX, sizeY);
			
			// The heightfield is bound to unit 0 to match the sampler value 0 set below.
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, textureHeightField);
			gl.Uniform1i (textureHeightFieldLoc, 0);
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void UnUseProgram ()
		{
			gl.UseProgram (0);
			gl.ActiveTexture (gl.TEXTURE0);
			gl.BindTexture (gl.TEXTURE_2D, 0);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Skybox Shader Program.
	/// </summary>
	public class SkyboxProgram : ShaderProgram
	{
		public SkyboxProgram ()
			: base("Skybox", System.IO.File.ReadAllText("Skybox.vert"), System.IO.File.ReadAllText("Skybox.frag"))
		{
			Console.WriteLine (this.log);
			MVPMatrixLoc = gl.GetUniformLocation (id, "MVPMatrix");
			vertexLoc = gl.GetAttribLocation (id, "vertex");
            textureSkyboxLoc = gl.GetUniformLocation(id, "skybox");
		}
		
		public int MVPMatrixLoc { get; protected set; }
		public int vertexLoc { get; protected set; }
        public int textureSkyboxLoc { get; protected set; }

		public void UseProgram (uint fragColor, ref Matrixf projection, ref Matrixf modelView, uint textureSkybox)
		{
			gl.UseProgram (id);
			gl.BindFragDataLocation (id, fragColor, "fragColor");
			
			// The combined projection and model-view matrix is computed on the CPU with Mult on
			// each call and sent as one uniform.
			Matrixf MVPMatrix = projection;
			MVPMatrix.Mult (ref modelView);
			gl.UniformMatrix4fv (MVPMatrixLoc, 1, false, ref MVPMatrix);
			
			// The cube map goes to unit 2, and the sampler uniform is set to that same unit
			// number.
			gl.ActiveTexture(gl.TEXTURE2);
			gl.BindTexture(gl.TEXTURE_CUBE_MAP, textureSkybox);   
			gl.Uniform1i(textureSkyboxLoc, 2);

		}
	}
}
