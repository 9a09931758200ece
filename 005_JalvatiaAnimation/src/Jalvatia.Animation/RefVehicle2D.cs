namespace Jalvatia.Animation
{
    /// <summary>
    /// 2D 차량 (ObjectReference.CreateTempEntity 가 RefVehicle 과 같이 삼각형으로 미리 보여 준다)
    /// </summary>
    public class RefVehicle2D : NodeReference
    {
    }
}
