/*
 * Wraps a StackFrame and lazily resolves, then caches, its method, declaring type and assembly. It
 * also builds the location strings DirectCallDetector compares against its stored lists.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Utility.Security
{
    public class StackFrameInfo
    {
        private readonly StackFrame frame;
        private MethodBase method;
        private Type type;
        private Assembly assembly;
        
        public StackFrameInfo(StackFrame frame)
        {
            this.frame = frame;
        }
        
        public MethodBase Method
        {
            // The ?? caching stores only non-null results, so a frame whose lookup yields null
            // repeats the lookup on every access.
            get => method ?? (method = frame.GetMethod());
        }
        
        public Type Type
        {
            // DeclaringType can be null, which is why the type and assembly readers use ?.
            get => type ?? (type = Method.DeclaringType);
        }
        
        public Assembly Assembly
        {
            get => assembly ?? (assembly = Type?.Assembly);
        }
        
        public string Location
        {
            get => $"{Type?.GetDisplayName()}.{Method.Name}";
        }
        
        /// <summary>
        /// Formats as type full name, dot, method name, comma, assembly full name; a method Run on
        /// type A.B gives "A.B.Run, " followed by the assembly's full name.
        /// </summary>
        public string FullLocation
        {
            get => $"{Type?.FullName}.{Method.Name}, {Assembly?.FullName}";
        }
        
        public string MethodName
        {
            get => Method.Name;
        }
        
        public string AssemblyName
        {
            get => Assembly?.FullName;
        }
    }
}
