using System;

namespace WFCoreLib.Properties
{
    /// <summary>
    /// Members are bit flags and may be combined with a bitwise OR.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines bits 0x1, 0x2 and 0x4, giving 7; it may be declared before those
        /// members because enum constants can refer ahead.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 0x1,
        Assign = 0x2,
        InstantiatedWithFixedConstructorSignature = 0x4,
        InstantiatedNoFixedConstructorSignature = 0x8
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when marking
    /// type or member.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself, so both are 1.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is 1 | 2, giving 3.
        /// </summary>
        WithMembers = Itself | Members
    }
}
