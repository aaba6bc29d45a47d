using System;

[System.Serializable]
public class GridMove : UnityEngine.MonoBehaviour
{

    public float walkSpeed;

    public float runSpeed;

    public float gridSize;

    public Orientation gridOrientation;

    public bool allowDiagonals;

    public bool correctDiagonalSpeed;

    private UnityEngine.Vector2 input;

    public GridMove()
    {
        walkSpeed = 1f;
        runSpeed = 2f;
        gridSize = 1;
        gridOrientation = Orientation.Horizontal;
        correctDiagonalSpeed = true;
        input = UnityEngine.Vector2.zero;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        UnityEngine.MonoBehaviour.print((object)"today - started grid move!!");
        UnityEngine.Transform myTransform = ((UnityEngine.Component)this).transform;
        UnityEngine.Vector3 startPosition;
        startPosition = default(UnityEngine.Vector3);
        UnityEngine.Vector3 endPosition;
        endPosition = default(UnityEngine.Vector3);
        float t;
        t = default(float);
        float tx;
        tx = default(float);
        float moveSpeed = walkSpeed;
        for (; ; )
        {
            while (input == UnityEngine.Vector2.zero)
            {
                GetAxes();
                tx = 0;
                yield return null;
            }
            ((UnityEngine.Component)this).transform.forward = UnityEngine.Vector3.Normalize(new UnityEngine.Vector3(UnityEngine.Input.GetAxis("Horizontal"), (float)0, UnityEngine.Input.GetAxis("Vertical")));
            startPosition = myTransform.position;
            // The target is the current position rounded to the grid plus one gridSize step along
            // the sign of each input axis. With x = 2.97, input.x = 0.4 and gridSize 1, the target
            // x is 3 + 1 = 4. Horizontal grids move on X and Z with y forced to 0; otherwise they
            // move on X and Y with z forced to 0.
            endPosition = gridOrientation != Orientation.Horizontal ? new UnityEngine.Vector3(UnityEngine.Mathf.Round(myTransform.position.x), UnityEngine.Mathf.Round(myTransform.position.y), (float)0) + new UnityEngine.Vector3(System.Math.Sign(input.x) * gridSize, System.Math.Sign(input.y) * gridSize, (float)0) : new UnityEngine.Vector3(UnityEngine.Mathf.Round(myTransform.position.x), 0, UnityEngine.Mathf.Round(myTransform.position.z)) + new UnityEngine.Vector3(System.Math.Sign(input.x) * gridSize, (float)0, System.Math.Sign(input.y) * gridSize);
            t = tx;
            while (t < 1f)
            {
                moveSpeed = walkSpeed;
                // A diagonal step is √2 times longer, so progress is scaled by about 0.7071 to
                // keep the travel speed the same as a straight step.
                t += UnityEngine.Time.deltaTime * (moveSpeed / gridSize) * (!(correctDiagonalSpeed && input.x != 0 && input.y != 0) ? 1f : 0.7071f);
                myTransform.position = UnityEngine.Vector3.Lerp(startPosition, endPosition, t);
                yield return null;
            }
            // The overshoot past t = 1 carries into the next step, so held input moves without
            // losing time. It resets to 0 once input stops.
            tx = t - 1f;
            GetAxes();
        }
    }
    
    public virtual void GetAxes()
    {
        UnityEngine.MonoBehaviour.print((object)"today - axes got");
        input = new UnityEngine.Vector2(UnityEngine.Input.GetAxis("Horizontal"), UnityEngine.Input.GetAxis("Vertical"));
        if (allowDiagonals) return;
        // Without diagonals, only the larger axis is kept. On a tie, vertical wins because input.x
        // is zeroed.
        if (!(UnityEngine.Mathf.Abs(input.x) <= UnityEngine.Mathf.Abs(input.y))) input.y = 0; else input.x = 0;
    }

}
