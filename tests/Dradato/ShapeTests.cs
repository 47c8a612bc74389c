/*
 * Tests the dynamic shape components: flat and UI shapes built from MathVertex geometry, the
 * static VertexMeshPool that lets static shapes share meshes, a vertex animation interface, and
 * the EasingVertexMorph and MathVertex helpers. Each test starts from a reset engine and an
 * emptied pool, so pool and reference counts cover only the shapes made in that test. Shapes are
 * created inactive, given their fields, then activated. A frame must run before their meshes are
 * checked, and destroyed objects release their meshes only once the next frame has run.
 */
using System;
using System.Linq;
using System.Reflection;
using Dradato.Unity.Animation;
using Dradato.Unity.CaldaNix;
using Dradato.Unity.DynamicShapes;
using Dradato.Unity.DynamicShapes.Animation;
using Dradato.Unity.DynamicShapes.Primitives.Flat;
using Dradato.Unity.DynamicShapes.Primitives.UI;
using UnityEngine;
using Xunit;

namespace Tests.Dradato
{
    public class ShapeTests
    {
        public ShapeTests()
        {
            Engine.Reset();
            // The pool is static; without emptying it, meshes from an earlier test would still be
            // counted.
            VertexMeshPool.destroy();
        }

        // A shape as a scene holds it: its serialized fields are set before it wakes.
        static T Shape<T>(UpdateBehaviour behaviour = UpdateBehaviour.Static, Action<T> setup = null) where T : AbstractVertexMesh
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T shape = go.AddComponent<T>();
            // Static, the default here, is the behaviour whose shapes take the pool's shared mesh.
            shape.updateBehaviour = behaviour;
            setup?.Invoke(shape);
            go.SetActive(true);
            return shape;
        }

        /// <summary>
        /// Unity's Vector3 == compares approximately, so rounding in the sine and cosine work does
        /// not fail the check; the message shows both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

        /// <summary>
        /// UI shapes hand their mesh to the CanvasRenderer, so their geometry is read there rather
        /// than from a MeshFilter.
        /// </summary>
        static Mesh CanvasMesh(Component shape) { return shape.GetComponent<CanvasRenderer>().Mesh; }

        [Fact]
        public void FlatShapesShareOnePooledMeshWhenStaticGetTheirOwnWhenDynamicAndReleaseThemWhenDestroyed()
        {
            RectangleShape first = Shape<RectangleShape>(), second = Shape<RectangleShape>(setup: s => s.width = 3);
            RectangleShape own = Shape<RectangleShape>(UpdateBehaviour.Shape, s => s.width = 2);
            CircleShape circle = Shape<CircleShape>();
            VolumeTest volume = Shape<VolumeTest>();
            Engine.RunFrames(1);

            // Both static rectangles get the same pooled mesh, named after the type, with unit 1×1
            // vertices even though the second has width 3, and the pool records two references to
            // it.
            Mesh shared = first.GetComponent<MeshFilter>().mesh;
            Assert.Same(shared, second.GetComponent<MeshFilter>().mesh);
            Assert.Equal("SharedMeshRectangleShape", shared.name);
            Assert.Equal(MathVertex.rectangle(1, 1), shared.vertices);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, shared.triangles);
            Assert.Equal(shared.vertices, second.vertices);
            Assert.Equal(2, VertexMeshPool.PoolDictionary[shared.GetInstanceID()].referenceCount);
            // The Shape behaviour gives the third rectangle its own mesh. The default circle has
            // 37 vertices and 105 indices (35 triangles), and the pool holds four entries after
            // these five shapes.
            Assert.NotSame(shared, own.GetComponent<MeshFilter>().mesh);
            Assert.Equal(37, circle.generatedMesh.vertexCount);
            Assert.Equal(105, circle.generatedMesh.triangles.Length);
            Assert.Equal(VertexMeshGeometry.Volume, volume.meshGeometry);
            Assert.Equal("SharedMeshVolumeTest", volume.generatedMesh.name);
            Assert.Equal(4, VertexMeshPool.PoolReferences.Count);

            // A Shape-behaviour rectangle rebuilds on the next frame: width 4 puts vertex 1 at x =
            // 2, half the width out from the centre.
            own.width = 4;
            Engine.RunFrames(1);
            Assert.Equal(2f, own.generatedMesh.vertices[1].x);

            // ownMesh and ownMaterial are kept so that their destruction can be checked after own
            // is gone; steel is a material assigned from outside.
            Mesh ownMesh = own.generatedMesh;
            Material ownMaterial = own.material, steel = new Material(null);
            RectangleShape painted = Shape<RectangleShape>(setup: s => s.material = steel);
            RectangleShapeUI paintedUI = Shape<RectangleShapeUI>(setup: s => s.material = steel);
            // Destroying one of two users lowers the shared mesh's count to 1 and keeps it alive.
            // Once the last user and own are gone, the shared mesh, own's mesh and own's material
            // are destroyed, while the assigned steel survives and two pool entries remain.
            UnityEngine.Object.Destroy(painted.gameObject);
            UnityEngine.Object.Destroy(paintedUI.gameObject);
            UnityEngine.Object.Destroy(first.gameObject);
            Engine.RunFrames(1);
            Assert.True(shared != null);
            Assert.Equal(1, VertexMeshPool.PoolDictionary[shared.GetInstanceID()].referenceCount);
            UnityEngine.Object.Destroy(second.gameObject);
            UnityEngine.Object.Destroy(own.gameObject);
            Engine.RunFrames(1);
            Assert.True(shared == null && ownMesh == null && ownMaterial == null);
            Assert.True(steel != null);
            Assert.Equal(2, VertexMeshPool.PoolReferences.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UIShapesFillTheirCanvasMeshWithVerticesTrianglesColourAndSizeTheirRect()
        {
            // UI rectangles default to a height of 100, so width 40 gives the vertices of
            // rectangle(40,100).
            RectangleShapeUI rectangle = Shape<RectangleShapeUI>(setup: s => s.width = 40);
            CircleShapeUI circle = Shape<CircleShapeUI>(UpdateBehaviour.Shape, s => s.segments = 12);
            CircleOutlineUI ring = Shape<CircleOutlineUI>(UpdateBehaviour.Shape, s => s.segments = 12);
            RectangleOutlineUI frame = Shape<RectangleOutlineUI>(UpdateBehaviour.Shape, s => { s.width = 60; s.height = 30; });
            LineUI line = Shape<LineUI>(UpdateBehaviour.Shape, s => s.pointTwo = new Vector3(0, 50));
            Engine.RunFrames(1);

            Assert.Equal(MathVertex.rectangle(40, 100), CanvasMesh(rectangle).vertices);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, CanvasMesh(rectangle).triangles);
            Assert.All(CanvasMesh(rectangle).colors32, c => Assert.Equal(255, c.g));
            // With 12 segments the filled UI circle has 13 vertices and 33 indices, that is 11
            // triangles.
            Assert.Equal(13, CanvasMesh(circle).vertexCount);
            Assert.Equal(33, CanvasMesh(circle).triangles.Length);
            // Outlines use six vertices per segment, forming two triangles that share no vertex:
            // 12 segments give 72 vertices indexed 0 to 71, and the frame's four sides give 24
            // indices.
            Assert.Equal(72, CanvasMesh(ring).vertexCount);
            Assert.Equal(Enumerable.Range(0, 72), CanvasMesh(ring).triangles);
            Assert.Equal(Enumerable.Range(0, 24), CanvasMesh(frame).triangles);
            Assert.Equal(new Vector2(60, 30), frame.GetComponent<RectTransform>().sizeDelta);
            // A line's rect is thickness by length: 2 wide by default and 50 long from the origin
            // to (0,50).
            Assert.Equal(new Vector2(2, 50), line.GetComponent<RectTransform>().sizeDelta);

            // Changes to colour and thickness show after the next frame; the rectangle's rect
            // keeps its 40×100 size.
            rectangle.color = Color.red;
            line.thickness = 6;
            Engine.RunFrames(1);
            Assert.All(CanvasMesh(rectangle).colors32, c => Assert.Equal((0, 255), (c.g, c.r)));
            Assert.Equal(new Vector2(40, 100), rectangle.GetComponent<RectTransform>().sizeDelta);
            Assert.Equal(new Vector2(6, 50), line.GetComponent<RectTransform>().sizeDelta);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASecondStaticUIShapeKeepsTheSharedMeshAndEachItsColour()
        {
            // The two static UI rectangles share the 100×100 default vertices, yet each keeps its
            // own vertex colours: red for the first, blue for the second.
            RectangleShapeUI first = Shape<RectangleShapeUI>(setup: s => s.color = Color.red), second = Shape<RectangleShapeUI>(setup: s => s.color = new Color(0f, 0f, 1f, 1f));
            Engine.RunFrames(1);

            Assert.Equal(CanvasMesh(first).vertices, CanvasMesh(second).vertices);
            Assert.Equal(MathVertex.rectangle(100, 100), CanvasMesh(second).vertices);
            Assert.Equal(6, CanvasMesh(second).triangles.Length);
            Assert.All(CanvasMesh(first).colors32, c => Assert.Equal((255, 0), (c.r, c.b)));
            Assert.All(CanvasMesh(second).colors32, c => Assert.Equal((0, 255), (c.r, c.b)));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RectangleAnimInterfaceMovesTheCornersBothWays()
        {
            RectangleShapeUI rectangle = Shape<RectangleShapeUI>(UpdateBehaviour.Vertices, s =>
            {
                // The vertices are set and the animation interface is added while the object is
                // inactive; Unity invokes OnValidate only in the editor, so it is called here
                // through reflection.
                s.vertices = MathVertex.rectangle(100, 50);
                RectangleAnimInterface added = s.gameObject.AddComponent<RectangleAnimInterface>();
                typeof(AbstractVertextAnimInterface).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(added, null);
            });
            RectangleAnimInterface corners = rectangle.GetComponent<RectangleAnimInterface>();
            Engine.RunFrames(1);
            // The interface reads its corners from the rectangle: 100×50 centred on the origin
            // gives (50,25) and (-50,-25).
            Assert.Equal(new Vector3(50, 25, 0), corners.upperRight);
            Assert.Equal(new Vector3(-50, -25, 0), corners.lowerLeft);

            // The moved upperRight reaches canvas vertex 2 after two frames, and the rect grows to
            // the new span: from (-50,-25) to (80,40) is 130×65.
            corners.upperRight = new Vector3(80, 40, 0);
            Engine.RunFrames(2);
            Assert.Equal(new Vector3(80, 40, 0), CanvasMesh(rectangle).vertices[2]);
            Assert.Equal(new Vector2(130, 65), rectangle.GetComponent<RectTransform>().sizeDelta);

            // Editing a vertex and calling rebuildMesh updates lowerLeft at once, without a frame,
            // and the moved upper right corner is kept.
            rectangle.vertices[0] = new Vector3(-60, -30, 0);
            rectangle.rebuildMesh();
            Assert.Equal(new Vector3(-60, -30, 0), corners.lowerLeft);
            Assert.Equal(new Vector3(80, 40, 0), rectangle.generatedMesh.vertices[2]);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EasingVertexMorphAndMathVertexShapes()
        {
            // The easing function receives time, start, change and duration. At t = 1 of 2, the
            // upper right corner moves from (1,1) toward (2,3), giving 1 + 1·1/2 = 1.5 and 1 +
            // 2·1/2 = 2.
            Vector3[] half = EasingVertexMorph.animate(1, MathVertex.rectangle(2, 2), MathVertex.rectangle(4, 6), 2, (t, b, c, d) => b + c * t / d);
            Assert.Equal(new Vector3(1.5f, 2f, 0), half[2]);

            // circle(10,5,360) puts the centre first and then points at radius 10; the asserted
            // points 2 and 5 lie at 180° and 90°.
            Vector3[] circle = MathVertex.circle(10, 5, 360);
            Near(Vector3.zero, circle[0]);
            Near(new Vector3(-10, 0, 0), circle[2]);
            Near(new Vector3(0, 10, 0), circle[5]);

            // A 180° outline of four segments with last argument 2 has 24 vertices, six per
            // segment, with outer points at radius 10 and inner points at radius 8; it runs from
            // the top to the bottom.
            Vector3[] halfRing = MathVertex.circleOutline(10, 4, 180, 2);
            Assert.Equal(24, halfRing.Length);
            Near(new Vector3(0, 8, 0), halfRing[1]);
            Near(new Vector3(0, -10, 0), halfRing[23]);
            Near(new Vector3(0, -8, 0), halfRing[20]);
        }
    }
}
