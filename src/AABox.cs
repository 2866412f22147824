/*
 * Uploads an axis-aligned box spanning two corner points to OpenGL and draws it as indexed
 * triangles. The constructor fills a vertex array object and three buffers that the instance owns:
 * positions, normals and triangle indices. Render binds the position and normal buffers to
 * whatever attribute locations the caller's shader uses and issues one draw. Dispose releases the
 * handles. A GL context must be current for all three calls.
 */
using System;
using OpenGL4NET;

namespace LORRARO
{
	public class AABox : IDisposable
	{
		/// <summary>
		/// Vertex array object; it records the element buffer bound in the constructor, so Render
		/// only rebinds it to reach the indices.
		/// </summary>
		uint _vao;
		uint _vertices;
		uint _normals;
		uint _indices;
		
		public AABox (Vector3f min, Vector3f max)
		{
			_vao = gl.GenVertexArray ();
			gl.BindVertexArray (_vao);

			// There are 24 corners of 4 floats each, four per face, so every face has its own
			// copies and can carry its own normal; the fourth component stays 1.
			float[] vertices = new float[]
			{
				0.0f, 0.0f, 0.0f, 1.0f, 
				0.0f, 0.0f, 0.0f, 1.0f, 
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 0.0f, 1.0f
			};
						
			// Faces are filled in this order: y = min (corners 0–3), y = max (4–7), z = min
			// (8–11), z = max (12–15), x = min (16–19), x = max (20–23). Corner k's xyz lands at
			// entries 4k to 4k+2, so corner 5 fills entries 20–22.
			vertices[ 0] = min.x;
			vertices[ 1] = min.y;
			vertices[ 2] = min.z;
			vertices[ 4] = min.x;
			vertices[ 5] = min.y;
			vertices[ 6] = max.z;
			vertices[ 8] = max.x;
			vertices[ 9] = min.y;
			vertices[10] = max.z;
			vertices[12] = max.x;
			vertices[13] = min.y;
			vertices[14] = min.z;
			vertices[16] = min.x;
			vertices[17] = max.y;
			vertices[18] = min.z;
			vertices[20] = min.x;
			vertices[21] = max.y;
			vertices[22] = max.z;
			vertices[24] = max.x;
			vertices[25] = max.y;
			vertices[26] = max.z;
			vertices[28] = max.x;
			vertices[29] = max.y;
			vertices[30] = min.z;
			vertices[32] = min.x;
			vertices[33] = min.y;
			vertices[34] = min.z;
			vertices[36] = min.x;
			vertices[37] = max.y;
			vertices[38] = min.z;
			vertices[40] = max.x;
			vertices[41] = max.y;
			vertices[42] = min.z;
			vertices[44] = max.x;
			vertices[45] = min.y;
			vertices[46] = min.z;
			vertices[48] = min.x;
			vertices[49] = min.y;
			vertices[50] = max.z;
			vertices[52] = min.x;
			vertices[53] = max.y;
			vertices[54] = max.z;
			vertices[56] = max.x;
			vertices[57] = max.y;
			vertices[58] = max.z;
			vertices[60] = max.x;
			vertices[61] = min.y;
			vertices[62] = max.z;
			vertices[64] = min.x;
			vertices[65] = min.y;
			vertices[66] = min.z;
			vertices[68] = min.x;
			vertices[69] = min.y;
			vertices[70] = max.z;
			vertices[72] = min.x;
			vertices[73] = max.y;
			vertices[74] = max.z;
			vertices[76] = min.x;
			vertices[77] = max.y;
			vertices[78] = min.z;
			vertices[80] = max.x;
			vertices[81] = min.y;
			vertices[82] = min.z;
			vertices[84] = max.x;
			vertices[85] = min.y;
			vertices[86] = max.z;
			vertices[88] = max.x;
			vertices[89] = max.y;
			vertices[90] = max.z;
			vertices[92] = max.x;
			vertices[93] = max.y;
			vertices[94] = min.z;

			_vertices = gl.GenBuffer ();
			gl.BindBuffer (gl.ARRAY_BUFFER, _vertices);
			// 6 faces × 4 corners × 4 floats × 4 bytes = 384 bytes.
			gl.BufferData (gl.ARRAY_BUFFER, 6 * 4 * 4 * sizeof(System.Single), vertices, gl.STATIC_DRAW);

			// One normal per corner, in the same face order as the positions.
			float[] normals = new float[]
			{
				0.0f, -1.0f, 0.0f, 
				0.0f, -1.0f, 0.0f, 
				0.0f, -1.0f, 0.0f,
				0.0f, -1.0f, 0.0f,
				0.0f, 1.0f, 0.0f, 
				0.0f, 1.0f, 0.0f, 
				0.0f, 1.0f, 0.0f,
				0.0f, 1.0f, 0.0f,
				0.0f, 0.0f, -1.0f, 
				0.0f, 0.0f, -1.0f, 
				0.0f, 0.0f, -1.0f,
				0.0f, 0.0f, -1.0f,
				0.0f, 0.0f, 1.0f, 
				0.0f, 0.0f, 1.0f, 
				0.0f, 0.0f, 1.0f,
				0.0f, 0.0f, 1.0f,
				-1.0f, 0.0f, 0.0f, 
				-1.0f, 0.0f, 0.0f, 
				-1.0f, 0.0f, 0.0f,
				-1.0f, 0.0f, 0.0f,
				1.0f, 0.0f, 0.0f, 
				1.0f, 0.0f, 0.0f, 
				1.0f, 0.0f, 0.0f,
				1.0f, 0.0f, 0.0f
			};
			
			_normals = gl.GenBuffer ();
			gl.BindBuffer (gl.ARRAY_BUFFER, _normals);
			gl.BufferData (gl.ARRAY_BUFFER, 6 * 4 * 3 * sizeof(System.Single), normals, gl.STATIC_DRAW);

			// Two triangles per face, ordered so that when min is below max on every axis, each
			// triangle runs counter-clockwise seen from outside. For example, bottom corners 0, 2,
			// 1 give a cross product pointing along -y.
			int[] indices = new int[]
			{
				0, 2, 1, 
				0, 3, 2, 
				4, 5, 6,
				4, 6, 7,
				8, 9, 10,
				8, 10, 11,
				12, 15, 14,
				12, 14, 13,
				16, 17, 18,
				16, 18, 19,
				20, 23, 22,
				20, 22, 21
			};
			
			// This is bound while the VAO is still bound, so the VAO keeps this element buffer.
			_indices = gl.GenBuffer ();
			gl.BindBuffer (gl.ELEMENT_ARRAY_BUFFER, _indices);
			// 36 indices × 4 bytes; Int32 matches the 4-byte UNSIGNED_INT type used in Render.
			gl.BufferData (gl.ELEMENT_ARRAY_BUFFER, 6 * 2 * 3 * sizeof(System.Int32), indices, gl.STATIC_DRAW);
		}

		public void Render (int vertexLocation, int normalLocation = -1)
		{
			gl.BindVertexArray (_vao);
			
			// A negative location, which is what GL returns for an attribute the shader lacks,
			// skips that attribute.
			if (vertexLocation >= 0)
			{
				gl.EnableVertexAttribArray ((uint)vertexLocation);
				gl.BindBuffer (gl.ARRAY_BUFFER, _vertices);
				gl.VertexAttribPointer ((uint)vertexLocation, 4, gl.FLOAT, false, 0, System.IntPtr.Zero);
			}
			
			if (normalLocation >= 0)
			{
				gl.EnableVertexAttribArray ((uint)normalLocation);
				gl.BindBuffer (gl.ARRAY_BUFFER, _normals);
				gl.VertexAttribPointer ((uint)normalLocation, 3, gl.FLOAT, false, 0, System.IntPtr.Zero);
			}
			
			// 36 indices = 6 faces × 2 triangles × 3; the VAO stays bound afterwards.
			gl.DrawElements (gl.TRIANGLES, 6 * 2 * 3, gl.UNSIGNED_INT, System.IntPtr.Zero);
			
			if (vertexLocation >= 0)
			{
				gl.DisableVertexAttribArray ((uint)vertexLocation);
			}
			
			if (normalLocation >= 0)
			{
				gl.DisableVertexAttribArray ((uint)normalLocation);
			}
		}

		public void Dispose ()
		{
			// Handles are zeroed after deletion so that a second Dispose skips the buffers.
			if (_vertices != 0)
			{
				gl.DeleteBuffer (_vertices);
				_vertices = 0;
			}
			if (_normals != 0)
			{
				gl.DeleteBuffer (_normals);
				_normals = 0;
			}
			if (_indices != 0)
			{
				gl.DeleteBuffer (_indices);
				_indices = 0;
			}
			gl.DeleteVertexArray (_vao);
		}
	}
}
