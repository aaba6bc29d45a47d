/*
 * Moves the object one grid cell per step in an endless loop run by the Start coroutine. GetAxes
 * reads and filters the input. The loop then picks a target cell next to the object's rounded
 * position, interpolates toward it over several frames and reads input again, so held keys chain
 * steps. gridOrientation chooses whether steps lie in the x/z or the x/y plane.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GridMove : MonoBehaviour
{

    public float walkSpeed;

    public float runSpeed;

    public float gridSize;

    public Orientation gridOrientation;

    public bool allowDiagonals;

    public bool correctDiagonalSpeed;

    private Vector2 input;

    /// <summary>
    /// Defaults for a new component; values saved in the scene or prefab replace them.
    /// </summary>
    public GridMove()
    {
        walkSpeed = 1f;
        runSpeed = 2f;
        gridSize = 1;
        gridOrientation = Orientation.Horizontal;
        correctDiagonalSpeed = true;
        input = Vector2.zero;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        print("today - started grid move!!");
        Transform myTransform = transform;
        Vector3 startPosition = default(Vector3);
        Vector3 endPosition = default(Vector3);
        float t = 0;
        float tx = 0;
        float moveSpeed = walkSpeed;
        for (; ; )
        {
            // Stays idle until any axis is non-zero, and drops the carry-over tx while idle.
            while (input == Vector2.zero)
            {
                GetAxes();
                tx = 0;
                yield return null;
            }
            // Faces the raw axis direction, not the filtered input.
            transform.forward = Vector3.Normalize(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")));
            startPosition = myTransform.position;
            // Rounds the position to whole units and adds one gridSize per non-zero input axis, by
            // its sign; in Horizontal mode, input y drives z.
            endPosition = gridOrientation != Orientation.Horizontal ? new Vector3(Mathf.Round(myTransform.position.x), Mathf.Round(myTransform.position.y), 0) + new Vector3(System.Math.Sign(input.x) * gridSize, System.Math.Sign(input.y) * gridSize, 0) : new Vector3(Mathf.Round(myTransform.position.x), 0, Mathf.Round(myTransform.position.z)) + new Vector3(System.Math.Sign(input.x) * gridSize, 0, System.Math.Sign(input.y) * gridSize);
            t = tx;
            while (t < 1f)
            {
                moveSpeed = walkSpeed;
                // With walkSpeed 1 and gridSize 1, t reaches 1 after one second. On a diagonal,
                // 0.7071 (about 1/√2) stretches this to about 1.41 seconds, so the longer path
                // keeps the same speed.
                t += Time.deltaTime * (moveSpeed / gridSize) * (correctDiagonalSpeed && input.x != 0 && input.y != 0 ? 0.7071f : 1f);
                myTransform.position = Vector3.Lerp(startPosition, endPosition, t);
                yield return null;
            }
            // Any overshoot past 1 starts the next step, keeping held movement even.
            tx = t - 1f;
            GetAxes();
        }
    }
    
    public virtual void GetAxes()
    {
        print("today - axes got");
        input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        if (allowDiagonals) return;
        // A tie zeroes x, so the vertical axis wins.
        if (Mathf.Abs(input.x) > Mathf.Abs(input.y)) input.y = 0; else input.x = 0;
    }

}
