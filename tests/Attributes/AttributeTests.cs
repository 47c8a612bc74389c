/*
 * Reads the ReadOnlyInspectorAttribute on RectangleShape.width and on
 * AbstractVertexMesh.generatedMesh through reflection, and builds two
 * VectorCopyPasteInspectorAttribute instances, checking the settings each one holds.
 */
using System.Reflection;
using Dradato.Unity.DynamicShapes;
using Dradato.Unity.DynamicShapes.Primitives.Flat;
using Dradato.Unity.EditorAttributes;
using Xunit;

namespace Tests.Attributes
{
    public class AttributeTests
    {
        [Fact]
        public void InspectorAttributesHoldTheSettingsTheyAreGiven()
        {
            ReadOnlyInspectorAttribute width = typeof(RectangleShape).GetField("width").GetCustomAttribute<ReadOnlyInspectorAttribute>();
            Assert.Equal(("updateBehaviour", "Shape"), (width.propertyName, width.enabledValue));
            ReadOnlyInspectorAttribute mesh = typeof(AbstractVertexMesh).GetField("generatedMesh").GetCustomAttribute<ReadOnlyInspectorAttribute>();
            // generatedMesh's attribute is expected to carry no condition, so both its property
            // name and its enabled value are null.
            Assert.Equal((null, null), (mesh.propertyName, mesh.enabledValue));

            VectorCopyPasteInspectorAttribute scale = new VectorCopyPasteInspectorAttribute("1");
            Assert.Equal(("1", true, true), (scale.missingDefault, scale.allowCopy, scale.allowPaste));
            // Only paste is passed, by name; the test expects missingDefault to be null and
            // allowCopy to be true when they are left out.
            VectorCopyPasteInspectorAttribute copyOnly = new VectorCopyPasteInspectorAttribute(paste: false);
            Assert.Equal((null, true, false), (copyOnly.missingDefault, copyOnly.allowCopy, copyOnly.allowPaste));
        }
    }
}
