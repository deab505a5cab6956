/*
 * Declares an internal Initialize method whose body is empty, so calling it has no effect.
 */
namespace Bootstrap {
    using System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.CompilerServices;
    using global::ProxyRuntime;

    internal class ModuleInitializer {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize() {
            }
    }
}
