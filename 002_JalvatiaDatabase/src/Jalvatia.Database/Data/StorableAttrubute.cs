using System;

namespace Jalvatia.Database
{
    /// <summary>
    /// 모델 파일에 저장할 속성 표시
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StorableAttrubute : Attribute
    {
        public bool Storable { get; }

        public StorableAttrubute(bool storable)
        {
            Storable = storable;
        }
    }
}
