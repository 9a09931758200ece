namespace Jalvatia.Animation
{
    /// <summary>
    /// 설비 그룹 (NodeReference.EQP_TYPE)
    /// </summary>
    public enum GroupIdx
    {
        Eqp2DMaking
    }
}
