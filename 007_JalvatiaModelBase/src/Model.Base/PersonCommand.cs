/*
 * Creates a person command: the route arguments go unchanged to the VCommand base, and the given
 * command type is stored afterwards.
 */
namespace Jalvatia.Model.Base
{
    public class PersonCommand : VCommand
    {
        public PersonCommand(uint Id, MR mr, SubCS cs, Part part, Station startNode, Station endNode, TXNode loadNode, TXNode unLoadNode, COMMAND_TYPE type)
            : base(Id, mr, cs, part, startNode, endNode, loadNode, unLoadNode)
        {
            this.CmdType = type;
        }
    }
}
