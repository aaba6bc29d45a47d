/*
 * Pivot of a prefab inside its grid cell, as a horizontal and a vertical choice, turned into a
 * unit-cell offset. GetRotatedPivotOffset rotates the horizontal corner by the quarter-turn flag,
 * adds the vertical drop and mirrors for flip bits. Each calculation writes through shared static
 * scratch fields, so results are returned by value and the fields are overwritten by the next
 * call.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class PrefabAnchor : ISerializationCallbackReceiver {

		public HorizontalPivot hPivot = HorizontalPivot.Center;
		public VerticalPivot vPivot = VerticalPivot.Bottom;

		public PrefabAnchor() {
		}

		public PrefabAnchor( byte horizontalPosition, byte verticalPosition ) {
			hPivot = (HorizontalPivot)horizontalPosition;
			vPivot = (VerticalPivot)verticalPosition;
		}

		/// <summary>
		/// Calls the converters for their side effect on hOffset and vOffset, then reads those
		/// fields; no rotation or flip is applied.
		/// </summary>
		public Vector3 Offset {
			get {
				PivotToHorizontalOffset( (byte)hPivot );
				PivotToVerticalOffset( (byte)vPivot );
				return new Vector3( hOffset.x, vOffset, hOffset.z );
			}
		}

		#region Pivots
		[SerializeField]
		private byte hPivotByte;
		[SerializeField]
		private byte vPivotByte;

		static Vector3 hOffset;
		static float vOffset;
		static Vector3 fOffset;
		static Vector3 scaleOffset;
		static Vector3 totalOffset;

		static byte rotatedPivot;

		/// <summary>
		/// Indexes 0 to 3 are the cell corners in order around the square, so adding a rotation
		/// step moves to the next corner; 4 is the centre and any other value gives zero.
		/// </summary>
		static Vector3 PivotToHorizontalOffset( byte offsetIndex ) {
			hOffset = Vector3.zero;
			switch( offsetIndex ) {
			case 0:
				hOffset = new Vector3( 0, 0, 0 );
				break;
			case 1:
				hOffset = new Vector3( 0, 0, 1 );
				break;
			case 2:
				hOffset = new Vector3( 1, 0, 1 );
				break;
			case 3:
				hOffset = new Vector3( 1, 0, 0 );
				break;
			case 4:
				hOffset = new Vector3( .5f, 0, .5f );
				break;
			}
			return hOffset;
		}

		/// <summary>
		/// Pivot 0 keeps the base, 1 drops half a cell and 2 a full cell; other values give zero.
		/// </summary>
		static float PivotToVerticalOffset( byte offsetIndex ) {
			vOffset = 0;
			switch( offsetIndex ) {
			case 0:
				vOffset = 0;
				break;
			case 1:
				vOffset = -.5f;
				break;
			case 2:
				vOffset = -1;
				break;
			}
			return vOffset;
		}

		/// <summary>
		/// Bit 1 mirrors x and bit 4 mirrors z within the unit cell, while bit 2 is ignored:
		/// (0,-1,1) with mask 5 becomes (1,-1,0).
		/// </summary>
		public static Vector3 FlipOffset( Vector3 originalOffset, byte flipMask ) {
			fOffset = originalOffset;
			//flipMask & 1 = flip horizontal
			if( ( flipMask & 1 ) != 0 )
				fOffset.x = 1 - originalOffset.x;
			//flipMask & 2 = flip vertical
			//Not supported
			//flipMask & 4 = flip axis
			if( ( flipMask & 4 ) != 0 )
				fOffset.z = 1 - originalOffset.z;
			return fOffset;
		}

		/// <summary>
		/// Same bits as FlipOffset, expressed as a -1 scale on the mirrored axes.
		/// </summary>
		public static Vector3 GetScaleOffset(FlipMask flipMask) {
			scaleOffset = Vector3.one;
			//flipMask & 1 = flip horizontal
			if( ( (byte)flipMask & 1 ) != 0 )
				scaleOffset.x = -1;
			//flipMask & 2 = flip vertical
			//Not supported
			//flipMask & 4 = flip axis
			if( ( (byte)flipMask & 4 ) != 0 )
				scaleOffset.z = -1;
			return scaleOffset;
		}

		public static Vector3 GetRotatedPivotOffset( PrefabAnchor anchor, byte rotationFlag, byte flipMask ) {
			// Index 4 is the centre and stays unrotated; a corner pivot steps round by the flag,
			// so pivot byte 1 with flag 2 gives 3, the corner (1,0,0).
			rotatedPivot = 4;
			if (anchor.hPivot != HorizontalPivot.Center)
				rotatedPivot = (byte)( ( rotationFlag + (byte)anchor.hPivot ) % 4 );

			totalOffset = PivotToHorizontalOffset( rotatedPivot ); 
			totalOffset.y += PivotToVerticalOffset( (byte)anchor.vPivot );

			totalOffset = PrefabAnchor.FlipOffset( totalOffset, flipMask );
			return totalOffset;
		}
		#endregion

		#region Serialization
		public void OnBeforeSerialize() {
			hPivotByte = (byte)hPivot;
			vPivotByte = (byte)vPivot;
		}

		/// <summary>
		/// The saved bytes take precedence over the enum fields on load.
		/// </summary>
		public void OnAfterDeserialize() {
			hPivot = (HorizontalPivot)hPivotByte;
			vPivot = (VerticalPivot)vPivotByte;
		}
		#endregion
	}
}
