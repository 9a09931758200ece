namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 설비 종류 (RefEquipment._equipmentType; 값은 모델 파일의 정수)
    /// </summary>
    public enum EquipmentType
    {
    }
}
