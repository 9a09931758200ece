using System.Collections.Generic;

namespace Jalvatia.Designer.DataClass.Command
{
    ////////////////편집창에 적용된 파라미터에 다시 되돌릴수 있도록 저장 기능
    public class ParameterChangeCommand : Command
    {

        public string fieldName;//필드명
        /// <summary>
        /// A list, so one recorded change can span several nodes.
        /// </summary>
        public List<Jalvatia.Animation.NodeReference> obj;//어느 오브젝트에 적용중인가
        /// <summary>
        /// Held as object, so a value of any field type can be kept.
        /// </summary>
        public object priorValue;//이전에 적용된 값

        public override void Execute()
        {

        }
        public override void Undo(List<uint> ids)
        {

        }

    }
}
