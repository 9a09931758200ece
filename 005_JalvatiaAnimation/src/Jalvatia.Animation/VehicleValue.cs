/*
 * Three enums name the specification fields of shuttle, OHT and person vehicles; no member has an
 * explicit number, so each member's value is set by its order.
 */
namespace Jalvatia.Animation
{
    // 차량 타입마다 속성 그리드에 보이는 사양 (VehicleTypeSpec 의 이름_Property)

    public enum ShuttleValue
    {
        Speed,
        AccSpeed,
        DecSpeed,
        MinDistance
    }

    public enum OHTValue
    {
        Speed,
        DetailSpeed,
        AccSpeed,
        DecSpeed,
        Curve,
        AccCurveSpeed,
        DecCurveSpeed,
        MinDistance
    }

    public enum PersonValue
    {
        Color,
        VehicleSize,
        Speed,
        LoadingTime,
        UnLoadingTime,
        Capa
    }
}
