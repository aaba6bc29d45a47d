/*
 * Carries the result of a cast into the tile grid: whether it hit, the cell hit, the side struck
 * and, with the four-argument constructor, the intersection point.
 */
using UnityEngine;

namespace RepTile
{
	public sealed class CastInfo
	{
		public bool hitSuccess;
		public int3 hitIndex;
		public Vector3 intersectionPt;
		public int3 hitSide = int3.up;

		/// <summary>
		/// Leaves intersectionPt at its default zero vector.
		/// </summary>
		public CastInfo(bool hitSuccess, int3 hitIndex, int3 side)
		{
			this.hitSuccess = hitSuccess;
			this.hitIndex = hitIndex;
			this.hitSide = side;
		}

		public CastInfo(bool hitSuccess, Vector3 intersectionPt, int3 hitIndex, int3 side)
		{
			this.hitSuccess = hitSuccess;
			this.intersectionPt = intersectionPt;
			this.hitIndex = hitIndex;
			this.hitSide = side;
		}

		/// <summary>
		/// hitSide keeps its initializer value here.
		/// </summary>
		public CastInfo() { hitSuccess = false; }

	}
}
