namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 턴테이블 회전 방향 (RefTurnPortTable._rotationDirection)
    /// </summary>
    public enum RotationDirection
    {
        /// <summary>
        /// Stored as its integer. CW is 0, the value LoadXml falls back to.
        /// </summary>
        CW,
        CCW
    }
}
