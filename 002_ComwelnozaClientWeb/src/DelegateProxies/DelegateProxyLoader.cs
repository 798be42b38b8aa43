/*
 * Fills static delegate fields at run time. BindDelegates resolves a type in this assembly's
 * manifest module from a metadata row number. It then sets each public static field of that type
 * to a delegate of the same type, bound to the method whose token is the field's token plus a
 * fixed offset.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DelegateProxies
{
    internal class DelegateProxyLoader
    {
        internal static Module ManifestModule;

        internal delegate void ObjectHandler(object o);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateProxyLoader()
        {
            ManifestModule = typeof(DelegateProxyLoader).Assembly.ManifestModule;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BindDelegates(int typemdt)
        {
            Type tt = ManifestModule.ResolveType(0x02000000 + typemdt);
            foreach (FieldInfo i in tt.GetFields())
            {

                MethodInfo mm = (MethodInfo)ManifestModule.ResolveMethod(i.MetadataToken + 100663296);
                i.SetValue(null, Delegate.CreateDelegate(tt, mm));
            }
        }
            

    }
}
