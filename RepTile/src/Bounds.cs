/*
 * Holds an axis-aligned box as six separately serializable float bounds and derives its size along
 * each axis.
 */
using System;
using UnityEngine;

namespace RepTile
{
	/// <summary>
	/// Bounds struct that can be serialized by unity.
	/// </summary>
	[Serializable]
	internal struct Bounds
	{
		public float xMin, xMax, yMin, yMax, zMin, zMax;

		public Bounds(float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
		{
			this.xMin = xMin;
			this.xMax = xMax;
			this.yMin = yMin;
			this.yMax = yMax;
			this.zMin = zMin;
			this.zMax = zMax;
		}

		/// <summary>
		/// Sizes use the absolute difference, so swapped bounds still give a positive size: xMin 4
		/// and xMax 1 give Width 3.
		/// </summary>
		public float Width { get { return Mathf.Abs(xMax - xMin); } }
		public float Height { get { return Mathf.Abs(yMax - yMin); } }
		public float Length { get { return Mathf.Abs(zMax - zMin); } }

	}
}
