/*
 * Loads an assembly file and calls a named static method on a named class, passing a
 * CancellationToken as the only argument. RunPlugin validates its inputs, loads the assembly, then
 * hands off to InvokePluginMethod. InvokePluginMethod finds the type and checks that a matching
 * method exists before calling it through AssemblyMethodInvokeFunctions.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using QuavoNia.Core.AssemblyTools;
using QuavoNia.Core.FlowControl;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.AssemblyPlugin
{
    public static class AssemblyPluginFunctions
    {
        /// <summary>
        /// The value returned by the plugin method is discarded.
        /// </summary>
        public static void RunPlugin(this string assemblyFileName, string fullClassName, string methodName, CancellationToken cancellationToken)
        {
            // All three guards run before the file is read.
            IfThenElseFunctions.IfFalseThrow(File.Exists(assemblyFileName), $"Cannot call plugin function. Could not find then assembly file: {assemblyFileName}");
            IfThenElseFunctions.IfTrueThrow(StringFunctions.IsNullOrWhiteSpace(fullClassName), $"Cannot call plugin function. Class name not provided.");
            IfThenElseFunctions.IfTrueThrow(StringFunctions.IsNullOrWhiteSpace(methodName), $"Cannot call plugin function. Method name not provided.");
            // LoadAssembly reads the file's bytes and loads the assembly from them, rather than
            // loading by path.
            var assembly = assemblyFileName.LoadAssembly();
            // The method signature is matched from the runtime types of these arguments, so it
            // must take exactly one CancellationToken.
            assembly.InvokePluginMethod(fullClassName, methodName, new object[]{cancellationToken});
        }

        /// <summary>
        /// Invokes a static method that has a single CancellationToken parameter.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="fullClassName"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object InvokePluginMethod(this Assembly assembly, string fullClassName, string methodName, object[] parameters)
        {
            // GetType returns null for a name that is not in the assembly. The null test on the
            // next line short-circuits before HasMethod is called.
            var type = assembly.GetType(fullClassName);
            IfThenElseFunctions.IfFalseThrow(type != null && type.HasMethod(methodName, parameters), $"Class {fullClassName} either does not have a method called {methodName}, or the method does not have the correct signature. The method must be static and have a single parameter of type CancellationToken.");
            // If the plugin throws, its exception arrives as the inner exception of the call, and
            // the private InvokeMethod rethrows that inner exception.
            return type.InvokeStaticMethod(methodName, parameters);
        }
    }
}
