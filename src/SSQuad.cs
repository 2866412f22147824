using System;
using OpenGL4NET;

namespace LORRARO
{
	/// <summary>
	/// Screen-space quad covering the whole viewport in normalized device coordinates, drawn as a
	/// triangle strip for the full-screen passes.
	/// </summary>
	public class SSQuad
	{
		uint _vao;
		uint _vertices;

		public SSQuad ()
		{
			_vao = gl.GenVertexArray ();
			gl.BindVertexArray (_vao);

			float[] vertices = new float[] { -1.0f, -1.0f, 1.0f, -1.0f, -1.0f, 1.0f, 1.0f, 1.0f };
			_vertices = gl.GenBuffer ();
			gl.BindBuffer (gl.ARRAY_BUFFER, _vertices);
			gl.BufferData (gl.ARRAY_BUFFER, vertices.Length * sizeof(System.Single), vertices, gl.STATIC_DRAW);
		}

		/// <summary>
		/// A negative location skips the attribute, as in AABox.Render.
		/// </summary>
		public void Draw (int vertexLocation)
		{
			gl.BindVertexArray (_vao);

			if (vertexLocation >= 0)
			{
				gl.EnableVertexAttribArray ((uint)vertexLocation);
				gl.BindBuffer (gl.ARRAY_BUFFER, _vertices);
				gl.VertexAttribPointer ((uint)vertexLocation, 2, gl.FLOAT, false, 0, IntPtr.Zero);
			}

			gl.DrawArrays (gl.TRIANGLE_STRIP, 0, 4);

			if (vertexLocation >= 0)
				gl.DisableVertexAttribArray ((uint)vertexLocation);
		}
	}
}
