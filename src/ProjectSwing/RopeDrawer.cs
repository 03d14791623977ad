using UnityEngine;

namespace ProjectSwing
{
    /// <summary>
    /// Draws a rope between two anchors as a catenary sagging by the slack length, sampled at
    /// _steps points.
    /// </summary>
    public class RopeDrawer : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _start;
        [SerializeField]
        private Vector3 _end;
        [SerializeField]
        private float _slack;
        [SerializeField]
        private int _steps;

        private LineRenderer _lineRenderer;
        private Vector3[] _points;

        private float zPos { get { return transform.position.z; } }

        private static Vector3[] emptyCurve = new Vector3[] {
        new Vector3(0,0,0),
        new Vector3(0,0,0)
    };

        // slack : Only positive values, determines how much slack the rope will have ( if at all )

        public float slack
        {
            get { return _slack; }
            set { _slack = Mathf.Max(0, value); }
        }

        // steps : Number of segments the curve will have
        public int steps
        {
            get { return _steps; }   // minimum number of steps is 2
            set { _steps = Mathf.Max(2, value); _points = new Vector3[_steps]; }
        }

        // mid point of of the rope curve (for when you want to play a sound or something)
        public Vector3 midPoint
        {
            get
            {
                Vector3 result = Vector3.zero;

                // _points is only filled once Points has run; before that the midpoint reads
                // zeros.
                if (_steps == 2)    // the mid point of a straight line is just the average of the two points
                    return (_points[0] + _points[1]) * 0.5f;
                else if (_steps > 2)
                {
                    int index = _steps / 2; // find the middle index
                    if (_steps % 2 == 0)    // if number of steps is even
                    {
                        result = (_points[index - 1] + _points[index]) * 0.5f;
                    }
                    else
                    {
                        result = _points[index];
                    }
                }
                return result;
            }
        }

        private void Awake()
        {
            // _points is sized from _steps here and again whenever steps is set.
            _points = new Vector3[_steps];
             _lineRenderer = GetComponent<LineRenderer>();

            ClearRope();
        }

        public void ClearRope()
        {
            // Every point sits at the origin, which hides the rope.
            _lineRenderer.SetPositions(new Vector3[_steps]);
        }

        private void UpdateRope()
        {
            var points = Points();
            for (int i = 0; i < points.Length; i++)
            {
                _lineRenderer.SetPosition(i, points[i]);
            }
        }

        public void SetAnchors(Vector3 anchorOne, Vector3 anchorTwo)
        {
            _start = anchorOne;
            _end = anchorTwo;

            UpdateRope();
        }

        // returns the catenary points, but only the x and y values- nothing about rotation
        public Vector3[] Points()
        {
            if (_steps < 2) { return emptyCurve; }

            Vector3 start = _start;
            Vector3 end = _end;

            //since slack is a straight-line thing, we need the distance between the points in a straight line.
            //we also need the horizontal distance between the points.
            float straightDistance = Vector3.Distance(end, start);
            // Horizontal span only: the end point with its y set to the start's y.
            float horizontalDistance = Vector3.Distance(new Vector3(end.x, start.y, end.z), start);

            // A small minimum slack keeps the rope length longer than the chord, so the square
            // root and the log below stay defined.
            float length = straightDistance + Mathf.Max(slack, 0.0001f);

            float xSpan = 0f; //The first anchor x is position 0
            float lowY = start.y; //Low y vector.
            float xTot = horizontalDistance; //Total x distance. 
            float highY = end.y; //High y vector

            float highXSpan = xTot;
            float highStart = highXSpan - xSpan;
            // Vertically aligned anchors give a zero horizontal span, which would divide by zero,
            // so an empty curve is returned instead.
            if (highStart - xSpan == 0) { return emptyCurve; }
            // The target value is sqrt(L^2 - dy^2) / span; sinh(a)/a has to reach this value.
            float targetRatio = Mathf.Sqrt(Mathf.Pow(length, 2) - Mathf.Pow((highY - lowY), 2)) / (highStart - xSpan);

            /* Step-wise search for the a parameter of the catenary curve: we already know everything else but "a",
            *  and there is no closed form solution for finding it. */
            int i = 30; //How many iterations to go through: lower number -> lower precision, but better performance
            int iter = 0;
            int maxIter = i * 10; //Safeguard so we don't freeze

            bool notInf = false; //If the constant returned infinity, keep going until we find something that works. Infinity destroys the curve.
            float newAValue = 0;
            float a = 0;
            float stepSize = 100f;
            float ratio = 0;

            // Coarse-to-fine search: the step starts at 100 and is cut tenfold each round, and a
            // is advanced while sinh(a)/a stays below the target.
            for (int l = 0; l < i; l++)
            {
                for (int j = 0; j < 10; j++)
                {
                    iter++;

                    newAValue = a + stepSize;
                    ratio = (float)System.Math.Sinh(newAValue) / newAValue;
                    // A step that overflows sinh is skipped; a stays where it is, and the next,
                    // smaller step is tried from there.
                    if (float.IsInfinity(ratio))
                    {
                        continue;
                    }
                    else if (ratio == targetRatio)
                    {
                        notInf = true;
                        a = newAValue;
                        break;
                    }
                    else if (ratio > targetRatio)
                    {
                        break;
                    }

                    a = newAValue;

                    // Stops after 300 evaluations at the most.
                    if (iter > maxIter)
                    {
                        notInf = true;
                        break;
                    }
                }

                if (notInf) { break; }
                stepSize *= 0.1f;
            }

            /* Calculate the x coordinate of the vertex, y coordinate of the vertex, and constant, and draw points along the curve */
            float vertexX = highXSpan / 2f / a;
            float vertexY = (xSpan + highXSpan - vertexX * Mathf.Log((length + highY - lowY) / (length - highY + lowY))) / 2f;
            float yOffset = (highY + lowY - length * (float)System.Math.Cosh(a) / (float)System.Math.Sinh(a)) / 2f;

            // now build the range of points along the catenary
            float segments = _steps - 1; // steps is simply the number of points wanted. Will always be two or more

            for (int seg = 0; seg < _steps; seg++)
            {
                // With _steps 5, delta is 0, 0.25, 0.5, 0.75, 1; x is spaced evenly from start to
                // end.
                float delta = seg / segments;   // segments -> 0 to 1

                Vector3 newPos = Vector3.zero;
                newPos.x = Mathf.Lerp(start.x, end.x, delta);
                newPos.y = vertexX * (float)System.Math.Cosh((delta * horizontalDistance - vertexY) / vertexX) + yOffset;
                newPos.z = zPos;
                _points[seg] = newPos;
            }

            return _points;
        }
    }
}
