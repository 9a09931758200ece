/*
 * Marks a field or property for saving. A plain [Storable] means true, and [Storable(false)] makes
 * SimObj's reflection helpers skip the member.
 */
using System;

namespace Simulation.Engine
{
    /// <summary>
    /// 저장(DB) 대상 멤버 표시
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class StorableAttribute : Attribute
    {
        private bool _storable;

        public bool Storable => _storable;

        public StorableAttribute() : this(true)
        {
        }

        public StorableAttribute(bool storable)
        {
            _storable = storable;
        }
    }
}
