/*
 * Axis-aligned box of integer grid indices with inclusive min and max on each axis. It is built
 * from two opposite corners or from explicit limits, and tests whether an index or another box
 * lies inside it.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class IndexBounds
	{
		#region Members
		[SerializeField]
		public int xMin;
		[SerializeField]
		public int xMax;
		[SerializeField]
		public int yMin;
		[SerializeField]
		public int yMax;
		[SerializeField]
		public int zMin;
		[SerializeField]
		public int zMax;
		#endregion

		/// <summary>
		/// Sorts each axis, so corners (3,0,5) and (1,2,5) give x 1..3, y 0..2, z 5..5; the
		/// explicit-limit constructor below stores its values unsorted.
		/// </summary>
		public IndexBounds( int3 index1, int3 index2 ) {
			xMin = index1.x < index2.x ? index1.x : index2.x;
			xMax = index1.x >= index2.x ? index1.x : index2.x;
			yMin = index1.y < index2.y ? index1.y : index2.y;
			yMax = index1.y >= index2.y ? index1.y : index2.y;
			zMin = index1.z < index2.z ? index1.z : index2.z;
			zMax = index1.z >= index2.z ? index1.z : index2.z;
		}

		public IndexBounds( int xMin, int xMax, int yMin, int yMax, int zMin, int zMax ) {
			this.xMin = xMin;
			this.xMax = xMax;
			this.yMin = yMin;
			this.yMax = yMax;
			this.zMin = zMin;
			this.zMax = zMax;
		}

		#region Properties
		/// <summary>
		/// Span between the limits, not a cell count: x 1..3 gives Width 2 though three columns are
		/// included.
		/// </summary>
		public int Width {
			get { return Mathf.Abs( xMax - xMin ); }
		}
		public int Height {
			get { return Mathf.Abs( yMax - yMin ); }
		}
		public int Depth {
			get { return Mathf.Abs( zMax - zMin ); }
		}
		#endregion

		/// <summary>
		/// Checking the two extreme corners is enough, since a box holding both holds everything
		/// between them.
		/// </summary>
		public bool Contains( IndexBounds bounds ) {
			int3 minCorner = new int3( bounds.xMin, bounds.yMin, bounds.zMin );
			int3 maxCorner = new int3( bounds.xMax, bounds.yMax, bounds.zMax );
			return Contains( minCorner ) && Contains( maxCorner );
		}

		public bool Contains( int3 index ) {
			return index.x >= xMin && index.x <= xMax
				&& index.y >= yMin && index.y <= yMax
				&& index.z >= zMin && index.z <= zMax;
		}

		public override string ToString() {
			return "IndexBounds( xMin:" + xMin + ",xMax:" + xMax + ",yMin:" + yMin + ",yMax:" + yMax + ",zMin:" + zMin + ",zMax:" + zMax + " )";
		}
	}
}
