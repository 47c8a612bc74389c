/*
 * Blends each vertex of start toward the matching one in end by a single eased fraction, returning
 * a new array; end needs at least start's length.
 */
using System;
using UnityEngine;

namespace Dradato.Unity.Animation
{
    public class EasingVertexMorph
    {
        public static Vector3[] animate( double time, Vector3[] start, Vector3[] end, double duration, Func<double, double, double, double, double> easing)
        {
            Vector3[] animatedVertices = new Vector3[start.Length];
            // The easing gets begin 0 and change 1, so its result is the blend fraction: x from 2
            // to 6 at 0.5 gives 4.
            double pos = easing(time, 0, 1, duration);
            double diff;
            for (int i = 0; i < start.Length; i++)
            {
                animatedVertices[i] = new Vector3();
                diff = end[i].x - start[i].x;
                animatedVertices[i].x = (float)(start[i].x + diff * pos);

                diff = end[i].y - start[i].y;
                animatedVertices[i].y = (float)(start[i].y + diff * pos);

                diff = end[i].z - start[i].z;
                animatedVertices[i].z = (float)(start[i].z + diff * pos);
            }
            return animatedVertices;
        }
    }
}
