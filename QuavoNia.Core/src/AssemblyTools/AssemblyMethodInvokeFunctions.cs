using System;
using System.Reflection;
using QuavoNia.Core.FlowControl;

namespace QuavoNia.Core.AssemblyTools
{
    /// <summary>
    /// Method dynamic invocation functions
    /// </summary>
    public static class AssemblyMethodInvokeFunctions
    {
        /// <summary>
        /// Checks if a given object has a method of a given name and parameter signature
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool HasMethod(this Type classType, string methodName, params object[] parameters)
        {
            // No parameters gives null here, which is replaced by an empty type array so only a
            // parameterless overload matches.
            var signatureTypes = parameters.ResolveParameterTypes();
            // Matching uses the runtime types of the arguments, so a method declared with a base
            // type or interface parameter is not found.
            return classType.GetMethod(methodName, signatureTypes ?? new Type[0]) != null;
        }

        /// <summary>
        /// Invokes a static method given a class name, and the method signature's parameter types and their position in the parameter list
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="fullClassName"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public static object InvokeStaticMethod(this Assembly assembly, string fullClassName, string methodName)
        {
            var type = assembly.GetType(fullClassName);
            // A class name not found in the assembly leaves type null, which gets this message too.
            IfThenElseFunctions.IfFalseThrow(type != null && type.HasMethod(methodName), $"Class {fullClassName} does not have a parameterless method called {methodName}");
            return type.InvokeStaticMethod(methodName);
        }

        /// <summary>
        /// Invokes a static method given a class name, and the method signature's parameter types and their position in the parameter list
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="fullClassName"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object InvokeStaticMethod(this Assembly assembly, string fullClassName, string methodName, object[] parameters)
        {
            var type = assembly.GetType(fullClassName);
            return type.InvokeStaticMethod(methodName, parameters);
        }

        /// <summary>
        /// Invokes a static method on the given class type.
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public static object InvokeStaticMethod(this Type classType, string methodName)
        {
            // A null parameter array and null signature select the parameterless overload.
            return classType.InvokeMethod(null, methodName, null, null);
        }

        /// <summary>
        /// Invokes a static method on the given class type.
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object InvokeStaticMethod(this Type classType, string methodName, object[] parameters)
        {
            // An empty parameter array resolves to null types and so also selects the
            // parameterless overload.
            return classType.InvokeMethod(null, methodName, parameters, parameters.ResolveParameterTypes());
        }

        /// <summary>
        /// Invokes a method on the given object
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="obj"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public static object InvokeMethod(this Type classType, object obj, string methodName)
        {
            return classType.InvokeMethod(obj, methodName, null,null);
        }

        /// <summary>
        /// Invokes a method on the given object with parameters
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="obj"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object InvokeMethod(this Type classType, object obj, string methodName, object[] parameters)
        {
            return classType.InvokeMethod(obj, methodName, parameters, parameters.ResolveParameterTypes());
        }

        /// <summary>
        /// Performs the method invocation
        /// </summary>
        /// <param name="classType"></param>
        /// <param name="obj"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <param name="signatureTypes"></param>
        /// <returns></returns>
        private static object InvokeMethod(this Type classType, object obj, string methodName, object[] parameters, Type[] signatureTypes)
        {
            try
            {
                // A null signature is treated as an empty one, so only a method with no parameters
                // can match.
                var method = classType.GetMethod(methodName, signatureTypes ?? new Type[0]);
                if (method == null)
                {
                    throw new Exception(
                        $"Method name '{methodName}' not found in {(obj != null ? "Object" : "Class")} '{(obj != null ? obj.GetType().Name : classType.Name)}'.");
                }
                // For a static method the target is ignored, so passing the class type as the
                // target has no effect.
                return method.Invoke(obj ?? classType, parameters);
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions thrown by the invoked method, so the inner exception
                // is rethrown to surface the method's own error, at the cost of its original stack
                // trace.
                if(e.InnerException != null) throw e.InnerException;
                throw;
            }
        }

        /// <summary>
        /// Given an array of parameters, return the array of parameter types
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static Type[] ResolveParameterTypes(this object[] parameters)
        {
            // Returns null rather than an empty array, and callers rely on the null to mean a
            // parameterless signature.
            if (parameters == null || parameters.Length == 0) return null;

            var arr = new Type[parameters.Length];
            for (var i = 0; i < parameters.Length; i ++)
            {
                // A null element in the parameters throws a NullReferenceException here.
                arr[i] = parameters[i].GetType();
            }
            return arr;
        }
    }
}
