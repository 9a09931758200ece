// Stands in for the CS-Script evaluator: compiles C# through Microsoft.CSharp.CSharpCodeProvider
// (on Mono this runs Mono's C# compiler) and loads the result in memory.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CSScriptLib;
using Microsoft.CSharp;

namespace CSScripting
{
    public class CodeDomEvaluator
    {
        bool _referenceDomainAssemblies = true;

        /// <summary>
        /// Starts afresh; with referenceDomainAssemblies the scripts see every assembly loaded in this AppDomain.
        /// </summary>
        public CodeDomEvaluator Reset(bool referenceDomainAssemblies)
        {
            _referenceDomainAssemblies = referenceDomainAssemblies;
            return this;
        }

        /// <summary>
        /// Compiles code holding one method (its using directives first) and returns a delegate calling it.
        /// </summary>
        public MethodDelegate CreateDelegate(string code)
        {
            var usings = new StringBuilder();
            var body = new StringBuilder();
            bool header = true;
            foreach (var line in code.Split('\n'))
            {
                var t = line.Trim();
                if (header && !(t.Length == 0 || t.StartsWith("//") || (t.StartsWith("using ") && t.EndsWith(";"))))
                    header = false;
                (header ? usings : body).Append(line).Append('\n');
            }
            string source = usings + "public class DynamicClass\n{\n" + body + "\n}\n";

            var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Core.dll");
            if (_referenceDomainAssemblies)
            {
                foreach (var location in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => a.Location).Distinct())
                    parameters.ReferencedAssemblies.Add(location);
            }

            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
                results = provider.CompileAssemblyFromSource(parameters, source);

            var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
            // A compile error throws a plain Exception here, where CS-Script throws its
            // CompilerException, so a catch for that type does not see it.
            if (errors.Count > 0)
                throw new Exception("Script compile error:\n" + string.Join("\n", errors.Select(e => $"({e.Line},{e.Column}) {e.ErrorNumber}: {e.ErrorText}")));

            Type type = results.CompiledAssembly.GetType("DynamicClass");
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).First();
            object instance = method.IsStatic ? null : Activator.CreateInstance(type);

            return args => method.Invoke(instance, args);
        }
    }
}
