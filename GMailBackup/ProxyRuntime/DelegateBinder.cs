/*
 * Resolves a type from a row number, then sets each public field of that type to a delegate built
 * from a method whose token is derived from the field's own token.
 */
using System;

namespace ProxyRuntime {
    internal class DelegateBinder {
        internal static System.Reflection.Module module = typeof(DelegateBinder).Assembly.ManifestModule;
        
        internal static void BindDelegates(int typeToken)
        {
            // Adding the TypeDef table prefix turns the row number into a type token.
            System.Type type = module.ResolveType(33554432 + typeToken);
            foreach (var field in type.GetFields())
            {
                var method = (System.Reflection.MethodInfo)module.ResolveMethod(field.MetadataToken + 100663296);
                field.SetValue(null, System.Delegate.CreateDelegate(type, method));
            }
        }

        internal delegate void ObjectCallback(object o);
    }    
}
