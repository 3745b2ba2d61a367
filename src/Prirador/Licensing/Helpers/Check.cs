namespace Prirador.Licensing.Helpers
{
    using System.Diagnostics;

    internal static class Check
    {
        /// <summary>
        /// True when the method that called the caller belongs to this assembly.
        /// </summary>
        internal static bool CheckCalledByThisAssembly()
        {
            var method = new StackFrame(2, false).GetMethod();
            return method != null && method.DeclaringType != null && method.DeclaringType.Assembly == typeof(Check).Assembly;
        }
    }
}
