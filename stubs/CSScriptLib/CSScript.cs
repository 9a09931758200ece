// Stands in for CS-Script (CSScriptLib): CSScript.Evaluator compiles script code for real,
// handing it on to Mono's C# compiler through CodeDom (see CodeDomEvaluator).
using CSScripting;

namespace CSScriptLib
{
    /// <summary>
    /// Delegate of a script method: the arguments go to the method, its return value comes back.
    /// </summary>
    public delegate object MethodDelegate(params object[] paramters);

    public static class CSScript
    {
        public static CodeDomEvaluator Evaluator { get; } = new CodeDomEvaluator();
    }
}
