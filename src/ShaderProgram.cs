using System;
using System.Collections.Generic;
using System.Text;

using OpenGL4NET;

namespace LORRARO
{
	////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// OpenGL Shader Program (base class).
	/// </summary>
	public class ShaderProgram : IDisposable
	{
		/// <summary>
		/// Zero until Build runs; every constructor path calls Build, so it is set once the
		/// constructor returns.
		/// </summary>
		public uint id { get; private set; }					///< Returns the OpenGL program ID of this shader program
		public string name { get; private set; }				///< Returns the textual name of this shader program
		/// <summary>
		/// A flags value combined with bitwise OR, so one failing shader marks the whole program
		/// even if linking succeeds.
		/// </summary>
		public ShaderState state { get; private set; }			///< Returns the overall state of the program, i.e. the union of the states of all the shaders it is built of
		public string log { get; private set; }					///< Returns the link state and link messages of this program
		/// <summary>
		/// Kept in the order given; the typed constructors put Vertex first, then Fragment, then
		/// the optional stages.
		/// </summary>
		protected List<Shader> shaders;							///< The shaders that make up this program

		////////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Builds a new shader program with a given name and a list of shaders.
		/// </summary>
		public ShaderProgram (string name, params Shader[] shaders)
		{
			this.name = name;
			this.log = "";
			// The params array is copied into a new list, so later changes to the caller's array
			// do not alter the shaders this program attaches.
			this.shaders = new List<Shader>(shaders);
			Build();
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// Builds a shader program from vertex and fragment shader (source) text.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="vertexShader">Vertex shader source text.</param>
		/// <param name="fragmentShader">Fragment shader source text.</param>
		public ShaderProgram (string name, string vertexShader, string fragmentShader)
			: this(name, new Shader[] { new Shader("Vertex", vertexShader, gl.VERTEX_SHADER),
										new Shader("Fragment", fragmentShader, gl.FRAGMENT_SHADER) })
		{
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// Builds a shader program from vertex, fragment, and geometry shader (source) text.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="vertexShader">Vertex shader source text.</param>
		/// <param name="fragmentShader">Fragment shader source text.</param>
		/// <param name="geometryShader">Geometry shader source text.</param>
		public ShaderProgram (string name, string vertexShader, string fragmentShader, string geometryShader)
			: this(name, new Shader[] { new Shader("Vertex", vertexShader, gl.VERTEX_SHADER),
										new Shader("Fragment", fragmentShader, gl.FRAGMENT_SHADER),
										new Shader("Geometry", geometryShader, gl.GEOMETRY_SHADER) })
		{
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// Builds a shader program from vertex, fragment, geometry, and tessellation shader (source) text.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="vertexShader">Vertex shader source text.</param>
		/// <param name="fragmentShader">Fragment shader source text.</param>
		/// <param name="geometryShader">Geometry shader source text.</param>
		/// <param name="tessControlShader">Tessellation control shader source text.</param>
		/// <param name="tessEvalShader">Tessellation evaluation shader source text.</param>
		public ShaderProgram (string name, string vertexShader, string fragmentShader, string geometryShader, string tessControlShader, string tessEvalShader)
			: this(name, new Shader[] { new Shader("Vertex", vertexShader, gl.VERTEX_SHADER),
										new Shader("Fragment", fragmentShader, gl.FRAGMENT_SHADER),
										new Shader("Geometry", geometryShader, gl.GEOMETRY_SHADER),
										new Shader("TessControl", tessControlShader, gl.TESS_CONTROL_SHADER),
										new Shader("TessEval", tessEvalShader, gl.TESS_EVALUATION_SHADER) })
		{
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// Builds the program.
		/// </summary>
		void Build ()
		{
			// create program
			id = gl.CreateProgram ();
			state = ShaderState.OK;
			
			// attach all shaders
			foreach (Shader shader in shaders)
			{
				// Compile problems carry over from each shader, because a failed compile may not
				// show up as a link failure.
				state |= shader.state;
				gl.AttachShader (id, shader.id);
			}
			
			// link it
			gl.LinkProgram (id);
			
			// fetch link errors, if any were reported
			{
				int [] status = new int[1];
				// The returned length counts the terminating null and is used as the builder
				// capacity, so the whole log fits.
				gl.GetProgramiv (id, gl.INFO_LOG_LENGTH, status);
				{
					StringBuilder errors = new StringBuilder(status[0]);
					// The same one-element array is reused: it first receives the written length
					// and is then overwritten by LINK_STATUS.
					gl.GetProgramInfoLog (id, status[0], status, errors);
					gl.GetProgramiv (id, gl.LINK_STATUS, status);
					
					// LINK_STATUS is 1 (GL_TRUE) on success; anything else counts as an error even
					// when the log is empty.
					if (status[0] != 1)
					{
						state |= ShaderState.ERROR;
					}
					else if (errors.ToString () != "")
					{
						state |= ShaderState.WARNING;
					}

					// The log is always built, even when the status is OK, so callers can print it
					// without checking state.
					this.log = string.Format ("PROGRAM {0}: {1}\n\n{2}\n\n", this.name, this.state, errors.ToString ());
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////
		
		public void Delete ()
		{
			foreach (Shader shader in shaders)
				gl.DeleteShader (shader.id);
			gl.DeleteProgram (id);
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Implements <see cref="IDisposable.Dispose"/> method.
		/// </summary>
		public void Dispose ()
		{
			Delete ();
		}
	}
}
