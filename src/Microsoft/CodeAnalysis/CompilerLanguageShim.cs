/*
 * Declares two compiler-recognised attribute types locally and internally, so the compiler can use
 * them without their being visible outside this assembly.
 */
using System;
using System.Runtime.CompilerServices;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute { public EmbeddedAttribute() { } }
}
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute { public readonly int Version; public RefSafetyRulesAttribute(int version) { Version = version; } }
}
