/*
 * Carriers for raw mesh arrays: MeshInfo holds one set per instance, while MeshInfoStatic keeps a
 * single set in static fields that every caller reads and overwrites.
 */
using UnityEngine;

namespace RepTile {
	class MeshInfo {
		public Vector3[] verts;
		public int[] tris;
		public Vector2[] uvs;
		public Vector4[] tangents;
		public Vector3[] normals;

		/// <summary>
		/// Empty arrays rather than null, so Length can be read right away.
		/// </summary>
		public MeshInfo() {
			verts = new Vector3[0];
			tris = new int[0];
			uvs = new Vector2[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
		}

		/// <summary>
		/// Stores the given array references, so later changes to those arrays show through.
		/// </summary>
		public MeshInfo(Vector3[] verts, int[] tris, Vector2[] uvs, Vector3[] normals, Vector4[] tangents) {
			this.verts = verts;
			this.tris = tris;
			this.uvs = uvs;
			this.normals = normals;
			this.tangents = tangents;
		}
	}

	static class MeshInfoStatic {
		public static Vector3[] verts;
		public static int[] tris;
		public static Vector2[] uvs;
		public static Vector4[] tangents;
		public static Vector3[] normals;

		/// <summary>
		/// Replaces all five static arrays together.
		/// </summary>
		public static void Set( Vector3[] newVerts, int[] newTris, Vector2[] newUVs, Vector3[] newNormals, Vector4[] newTangents ) {
			verts = newVerts;
			tris = newTris;
			uvs = newUVs;
			normals = newNormals;
			tangents = newTangents;
		}
	}
}
