/*
 * Holds 24 Euler rotations, all in steps of 90 degrees, and a table of neighbours between them.
 * For each rotation, the table gives the index reached by stepping along one of three axes in one
 * of two directions. Rows of the table line up with the entries of eulerRotations, and
 * GetAdjacentIndex only reads it.
 */
using UnityEngine;

namespace RepTile
{
    static class Rotations
    {
        /// <summary>
        /// Indexed as [rotation 0 to 23, axis 0 to 2, direction 0 or 1]. Example: from 0, axis 1
        /// gives 12 for direction 0 and 8 for direction 1, which are Euler (0,270,0) and (0,90,0).
        /// </summary>
        static int[,,] adjacentIndices = new int[,,]
        {
            {{03, 01}, {12, 08}, {16, 20}},
            {{00, 02}, {13, 09}, {17, 23}},
            {{01, 03}, {14, 10}, {18, 22}},
            {{02, 00}, {15, 11}, {19, 21}},
            {{05, 07}, {08, 12}, {22, 18}},
            {{06, 04}, {09, 13}, {21, 19}},
            {{07, 05}, {10, 14}, {20, 16}},
            {{04, 06}, {11, 15}, {23, 17}},
            {{21, 17}, {00, 04}, {11, 09}},
            {{20, 18}, {01, 05}, {08, 10}},
            {{23, 19}, {02, 06}, {09, 11}},
            {{22, 16}, {03, 07}, {10, 08}},
            {{19, 23}, {04, 00}, {13, 15}},
            {{16, 22}, {05, 01}, {14, 12}},
            {{17, 21}, {06, 02}, {15, 13}},
            {{18, 20}, {07, 03}, {12, 14}},
            {{11, 13}, {19, 17}, {06, 00}},
            {{08, 14}, {16, 18}, {07, 01}},
            {{09, 15}, {17, 19}, {04, 02}},
            {{10, 12}, {18, 16}, {05, 03}},
            {{15, 09}, {23, 21}, {00, 06}},
            {{14, 08}, {20, 22}, {03, 05}},
            {{13, 11}, {21, 23}, {02, 04}},
            {{12, 10}, {22, 20}, {01, 07}}
        };

        /// <summary>
        /// A rotation's position in this array is the index that adjacentIndices stores and
        /// GetAdjacentIndex returns.
        /// </summary>
        public static Vector3[] eulerRotations = new Vector3[]
        {
            new Vector3(0,0,0),
            new Vector3(0,0,90),
            new Vector3(0,0,180),
            new Vector3(0,0,270),
            new Vector3(0,180,0),
            new Vector3(0,180,90),
            new Vector3(0,180,180),
            new Vector3(0,180,270),
            new Vector3(0,90,0),
            new Vector3(0,90,90),
            new Vector3(0,90,180),
            new Vector3(0,90,270),
            new Vector3(0,270,0),
            new Vector3(0,270,90),
            new Vector3(0,270,180),
            new Vector3(0,270,270),
            new Vector3(270,0,0),
            new Vector3(270,90,0),
            new Vector3(270,180,0),
            new Vector3(270,270,0),
            new Vector3(90,0,0),
            new Vector3(90,90,0),
            new Vector3(90,180,0),
            new Vector3(90,270,0),
        };

        /// <summary>
        /// There is no range check, so arguments outside those ranges throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static int GetAdjacentIndex(int fromIndex, int axis, int direction)
        {
            return adjacentIndices[fromIndex, axis, direction];
        }
    }
}
