namespace Dradato.Unity.Model.Common
{
    public enum AssetType : int
    {
        Unknown = -1,

        AssetMaterial = 0,
        AssetStaticModel,
        AssetDynamicModel,
        AssetShader
    }

    public interface ITransformable : ZenmeTra.XML.IXmlDoc
    {
        NodeTransform Transform { get; }
        bool hasTransform();
        void applyTransform(UnityEngine.GameObject gobj);
        void applyPosition(UnityEngine.GameObject gobj);
        void applyRotation(UnityEngine.GameObject gobj);
        void applyScale(UnityEngine.GameObject gobj);
    }
}
