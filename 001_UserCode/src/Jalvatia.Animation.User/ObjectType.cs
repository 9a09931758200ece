namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 모델 파일의 노드 이름
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Declaration order fixes the values: StockerRack is 0, StockerRail is 1.
        /// </summary>
        StockerRack,
        StockerRail
    }
}
