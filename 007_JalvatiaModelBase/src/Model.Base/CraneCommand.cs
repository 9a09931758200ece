/*
 * Declares a crane command with two private fields and a parameterless constructor.
 */
namespace Jalvatia.Model.Base
{
   public class CraneCommand : VCommand
   {
        private string _partName;
        private uint _craneCount;

        public CraneCommand()
        {

        }
        
    }
    
}
