/*
 * Builds vertex position arrays in the XY plane, with z always 0, for filled and hollow circles
 * and rectangles centred on the origin. The circle builders put the first rim point straight up at
 * (0, radius, 0). Each next point comes from applying one fixed rotation about the Z axis to the
 * previous one, so positive degrees sweep toward negative x. The outline builders repeat shared
 * corners instead of indexing them, so every three consecutive entries form one triangle. All
 * methods are static and keep no state.
 */
using UnityEngine;

namespace Dradato.Unity.CaldaNix {
    
    public class MathVertex {

        public static Vector3[] circle(float radius, int segments, float degrees) {
            // Index 0 is the centre and indices 1..segments are the rim, so segments must be at
            // least 1 for the write to index 1 to fit.
            int vertCount = 1 + segments;

            // Calculate rotation delta for the loop
            float deltaRot = degrees / (segments - 1);
            // Dividing by segments - 1 puts the first and last rim points exactly degrees apart.
            // For example, radius 1, segments 5 and degrees 360 give 90° steps and rim points
            // (0,1), (-1,0), (0,-1), (1,0), (0,1), so the last repeats the first; with segments 1
            // the step is never used.
            Quaternion deltaAngle = Quaternion.Euler(0f, 0f, deltaRot);

            // generate vertices
            Vector3[] vertices = new Vector3[vertCount];
            // center
            vertices[0] = new Vector3(0, 0, 0);
            //first segment
            vertices[1] = new Vector3(0f, radius, 0f);
            // others (using delta loop)
            for (int i = 2; i < vertCount; i++) {
                // Each rim point is its predecessor rotated by one step, so rounding error builds
                // up along the arc.
                vertices[i] = deltaAngle * vertices[i - 1];
            }

            return vertices;
        }


        /// <summary>
        /// Returns six vertices per segment, two triangles forming a quad between radius and radius
        /// - thickness. Unlike circle it divides by segments, so segments 4 with 360 degrees gives
        /// 90° steps, 24 vertices, and an edge that closes back on the start; segments must be at
        /// least 1 because index 0 is always written.
        /// </summary>
        public static Vector3[] circleOutline(float radius, int segments, float degrees, float thickness) {
            
            // Calculate inner radius
            float innerRadius = (radius - thickness);

            // Calculate rotation delta for the loop
            float deltaRot = degrees / segments;
            Quaternion deltaAngle = Quaternion.Euler(0f, 0f, deltaRot);
            
            // generate vertices
            Vector3[] vertices = new Vector3[segments * 6];

            // Segment 0 holds triangles (outer start, inner start, inner end) and (inner end,
            // outer start, outer end).
            vertices[0] = new Vector3(0f, radius, 0f);
            vertices[1] = new Vector3(0f, innerRadius, 0f);

            vertices[2] = deltaAngle * vertices[1];
            vertices[3] = vertices[2];
            vertices[4] = vertices[0];
            vertices[5] = deltaAngle * vertices[0];

            // others (using delta loop)
            for (int s = 1; s < segments; s++) {
                // Each later segment begins where the previous one ended: i-1 holds the previous
                // outer end and i-3 the previous inner end, and both are rotated one more step.
                int i = s * 6;
                vertices[i+0] = vertices[i-1];
                vertices[i+1] = vertices[i-3];
                vertices[i+2] = deltaAngle * vertices[i+1];
                vertices[i+3] = vertices[i+2];
                vertices[i+4] = vertices[i+0];
                vertices[i+5] = deltaAngle * vertices[i+0];
            }

            return vertices;
        }


        /// <summary>
        /// Four corners in the order bottom-left, bottom-right, top-right, top-left; width 4 and
        /// height 2 give (-2,-1), (2,-1), (2,1), (-2,1).
        /// </summary>
        public static Vector3[] rectangle(float width, float height) {
            float halfWidth = width / 2f;
            float halfHeight = height / 2f;
            return new Vector3[] {
                new Vector3(-halfWidth, -halfHeight, 0f),
                new Vector3(halfWidth, -halfHeight, 0f),
                new Vector3(halfWidth, halfHeight, 0f),
                new Vector3(-halfWidth, halfHeight, 0f)
            };
        }


        /// <summary>
        /// Returns 24 vertices making eight triangles, two per side in the order bottom, right,
        /// top, left, covering the band between the outer rectangle and one inset by thickness.
        /// Width 4, height 2 and thickness 0.5 put the inner corners at (±1.5, ±0.5); a thickness
        /// above half the width or height moves the inner corners past each other.
        /// </summary>
        public static Vector3[] rectangleOutLine(float width, float height, float thickness) {
            float halfWidth = (width / 2f);
            float halfHeight = (height / 2f);

            return new Vector3[] {
                new Vector3(-halfWidth, -halfHeight, 0f),
                new Vector3(halfWidth, -halfHeight, 0f),
                new Vector3((halfWidth-thickness), (-halfHeight+thickness), 0f),

                new Vector3(-halfWidth, -halfHeight, 0f),
                new Vector3((-halfWidth+thickness), (-halfHeight+thickness), 0f),
                new Vector3((halfWidth-thickness), (-halfHeight+thickness), 0f),

                new Vector3((halfWidth-thickness), (halfHeight-thickness), 0f),
                new Vector3(halfWidth, -halfHeight, 0f),
                new Vector3((halfWidth-thickness), (-halfHeight+thickness), 0f),

                new Vector3(halfWidth, halfHeight, 0f),
                new Vector3((halfWidth-thickness), (halfHeight-thickness), 0f),
                new Vector3(halfWidth, -halfHeight, 0f),

                new Vector3(halfWidth, halfHeight, 0f),
                new Vector3(-halfWidth, halfHeight, 0f),
                new Vector3((-halfWidth+thickness), (halfHeight-thickness), 0f),

                new Vector3(halfWidth, halfHeight, 0f),
                new Vector3((-halfWidth+thickness), (halfHeight-thickness), 0f),
                new Vector3((halfWidth-thickness), (halfHeight-thickness), 0f),

                new Vector3(-halfWidth, halfHeight, 0f),
                new Vector3(-halfWidth, -halfHeight, 0f),
                new Vector3((-halfWidth+thickness), (-halfHeight+thickness), 0f),

                new Vector3(-halfWidth, halfHeight, 0f),
                new Vector3((-halfWidth+thickness), (-halfHeight+thickness), 0f),
                new Vector3((-halfWidth+thickness), (halfHeight-thickness), 0f)
                };
        }

    }
}
