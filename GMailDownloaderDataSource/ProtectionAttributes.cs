/*
 * Declares two attribute classes, one of them inside System.Runtime.CompilerServices. Each
 * constructor calls RuntimeInitializer.Initialize first. Attribute constructors run when the
 * attributes are read through reflection, so the call happens on each such read. The second class
 * also sets defaults for four properties, and every accessor is kept out of inlining.
 */
namespace System.Runtime.CompilerServices
{
    public sealed class SuppressIldasmAttribute : Attribute
    {
        /// <summary>
        /// NoInlining keeps this constructor a separate method, so the Initialize call stays inside
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SuppressIldasmAttribute() => ProtectionRuntime.RuntimeInitializer.Initialize();
    }
}

/// <summary>
/// The listed targets leave out Constructor, Module, ReturnValue and GenericParameter, so the
/// attribute cannot be applied there.
/// </summary>
[System.AttributeUsage(
    System.AttributeTargets.Assembly |
    System.AttributeTargets.Class |
    System.AttributeTargets.Struct |
    System.AttributeTargets.Enum |
    System.AttributeTargets.Method |
    System.AttributeTargets.Property |
    System.AttributeTargets.Field |
    System.AttributeTargets.Event |
    System.AttributeTargets.Interface |
    System.AttributeTargets.Parameter |
    System.AttributeTargets.Delegate,
    AllowMultiple = true, // Multiple attributes per target are allowed
    Inherited = false // Derived types cannot inherit this attribute; it applies only to its target
    )]
public sealed class ObfuscationAttribute : System.Attribute

{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ObfuscationAttribute()
    {
        // Named arguments are applied after the constructor runs. So a bare use yields
        // ApplyToMembers true, Exclude true, Feature "all" and the strip flag true. With Exclude =
        // false, only Exclude changes.
        ProtectionRuntime.RuntimeInitializer.Initialize(); m_applyToMembers = true; m_exclude = true; m_feature = "all"; m_strip = true;
    }

    /// <summary>
    /// Backing field, written only by the constructor and the ApplyToMembers setter.
    /// </summary>
    private bool m_applyToMembers;

    public bool ApplyToMembers
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get { return m_applyToMembers; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { m_applyToMembers = value; }
    }
    private bool m_exclude;

    public bool Exclude
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get { return m_exclude; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { m_exclude = value; }
    }
    /// <summary>
    /// Holds "all" unless a named Feature argument replaces it.
    /// </summary>
    private string m_feature;

    public string Feature
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get { return m_feature; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { m_feature = value; }
    }
    private bool m_strip;

    public bool StripAfterObfuscation
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get { return m_strip; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { m_strip = value; }
    }
}
