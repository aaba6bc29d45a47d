/*
 * Integer 3D vector used as a grid index and dictionary key, with component-wise arithmetic, value
 * equality and hashing, and custom binary serialization. The static tables list neighbour offsets,
 * with forward as -z and back as +z.
 */
using UnityEngine;
using System.Runtime.Serialization;

namespace RepTile {
	[System.Serializable]
	public struct int3 : System.IEquatable<int3>, ISerializable
	{
		[SerializeField]
		public int x;
		[SerializeField]
		public int y;
		[SerializeField]
		public int z;

		#region Static Values
		public static readonly int3 zero = new int3( 0, 0, 0 );
		public static readonly int3 up = new int3( 0, 1, 0 );
		public static readonly int3 down = new int3( 0, -1, 0 );
		public static readonly int3 right = new int3( 1, 0, 0 );
		public static readonly int3 left = new int3( -1, 0, 0 );
		public static readonly int3 forward = new int3( 0, 0, -1 );
		public static readonly int3 back = new int3( 0, 0, 1 );

		/// <summary>
		/// Six face neighbours, as pairs along y, x and z.
		/// </summary>
		public static readonly int3[] adjacentIndices = { down, up, left, right, back, forward };
		/// <summary>
		/// Eight neighbours in the y plane, walking round from forward so that consecutive entries
		/// touch.
		/// </summary>
		public static readonly int3[] adjacentOnY = { forward, forward + right, right, right + back, back, back + left, left, left + forward };
		public static readonly int3[] adjacentHorizontal = { forward, right, back, left };
		#endregion

		public int3( int x, int y, int z ) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		#region Properties
		/// <summary>
		/// Sum of absolute components, the grid step count: (-2,0,3) gives 5.
		/// </summary>
		public int Magnitude {
			get { return Mathf.Abs( x ) + Mathf.Abs( y ) + Mathf.Abs( z ); }
		}
		#endregion

		#region Operators
		public static int3 operator +( int3 a, int3 b ) {
			return new int3( a.x + b.x, a.y + b.y, a.z + b.z );
		}

		public static int3 operator -( int3 a, int3 b ) {
			return new int3( a.x - b.x, a.y - b.y, a.z - b.z );
		}

		public static int3 operator *( int3 a, int3 b ) {
			return new int3( a.x * b.x, a.y * b.y, a.z * b.z );
		}

		/// <summary>
		/// Integer division truncates toward zero per component, and a zero component in b throws
		/// DivideByZeroException.
		/// </summary>
		public static int3 operator /( int3 a, int3 b ) {
			return new int3( a.x / b.x, a.y / b.y, a.z / b.z );
		}

		public static bool operator ==( int3 a, int3 b ) {
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator !=( int3 a, int3 b ) {
			return a.x != b.x || a.y != b.y || a.z != b.z;
		}

		/// <summary>
		/// Ordering holds only when all three components agree, so (1,5,0) and (2,3,0) satisfy none
		/// of &lt;, &gt;, &lt;= or &gt;=.
		/// </summary>
		public static bool operator <( int3 a, int3 b ) {
			return a.x < b.x && a.y < b.y && a.z < b.z;
		}

		public static bool operator >( int3 a, int3 b ) {
			return a.x > b.x && a.y > b.y && a.z > b.z;
		}

		public static bool operator >=( int3 a, int3 b ) {
			return a.x >= b.x && a.y >= b.y && a.z >= b.z;
		}

		public static bool operator <=( int3 a, int3 b ) {
			return a.x <= b.x && a.y <= b.y && a.z <= b.z;
		}
		#endregion

		#region Equality
		/// <summary>
		/// XOR of the components: equal vectors share a hash, and collisions such as (1,2,3) with
		/// (0,0,0) are settled by Equals.
		/// </summary>
		public override int GetHashCode() {
			return ( x ^ y ^ z ).GetHashCode();
		}

		public bool Equals( int3 other ) {
			return other.x == x && other.y == y && other.z == z;
		}

		public override bool Equals( object obj ) {
			if( obj == null )
				return false;
			if( !( obj is int3 ) )
				return false;
			return Equals( (int3)obj );
		}
		#endregion

		public override string ToString() {
			return "(" + x + "," + y + "," + z + ")";
		}

		#region Serialization
		/// <summary>
		/// The field names here must match those written by GetObjectData.
		/// </summary>
		public int3( SerializationInfo info, StreamingContext ctxt ) {
			x = (int)info.GetValue( "x", typeof( int ) );
			y = (int)info.GetValue( "y", typeof( int ) );
			z = (int)info.GetValue( "z", typeof( int ) );
		}

		public void GetObjectData( SerializationInfo info, StreamingContext ctxt ) {
			info.AddValue( "x", x, typeof( int ) );
			info.AddValue( "y", y, typeof( int ) );
			info.AddValue( "z", z, typeof( int ) );
		}
		#endregion
	}
}
