namespace Jalvatia.Animation
{
    /// <summary>
    /// 파트 애니메이션 객체 (AnimationModelManager 가 블록을 만들 타입으로 찾는다)
    /// </summary>
    public class PartReference : ObjectReference
    {
        public PartReference(string blockName)
            : base(blockName)
        {
        }
    }
}
