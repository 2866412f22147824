using System;
using System.Text;

using OpenGL4NET;

namespace LORRARO
{
	/// <summary>
	/// Outcome of compiling a shader or linking a program; combined with bitwise OR.
	/// </summary>
	[Flags]
	public enum ShaderState
	{
		OK = 0,
		WARNING = 1,
		ERROR = 2
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// One compiled OpenGL shader stage.
	/// </summary>
	public class Shader
	{
		public uint id { get; private set; }					///< Returns the OpenGL shader ID
		public string name { get; private set; }				///< Returns the textual name of this shader
		public ShaderState state { get; private set; }			///< Returns the compile state of this shader
		public string log { get; private set; }					///< Returns the compile state and messages of this shader

		/// <summary>
		/// Compiles the source text as a shader of the given type and prints its compile log.
		/// </summary>
		public Shader (string name, string source, int type)
		{
			this.name = name;
			id = gl.CreateShader ((uint)type);
			gl.ShaderSource (id, 1, new string[] { source }, null);
			gl.CompileShader (id);

			int [] status = new int[1];
			gl.GetShaderiv (id, gl.INFO_LOG_LENGTH, status);
			StringBuilder errors = new StringBuilder(status[0] + 1);
			gl.GetShaderInfoLog (id, status[0] + 1, status, errors);
			gl.GetShaderiv (id, gl.COMPILE_STATUS, status);

			if (status[0] != 1)
				state = ShaderState.ERROR;
			else if (errors.ToString () != "")
				state = ShaderState.WARNING;
			else
				state = ShaderState.OK;

			log = string.Format ("SHADER {0}: {1}\n{2}", name, state, errors.ToString ());
			Console.WriteLine (log);
		}
	}
}
