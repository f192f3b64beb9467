using System.Linq.Expressions;
namespace TinyIoC
{
    /// <summary>
    /// Setting to control which constructor gets picked with a TinyIoC Container is asked to auto register a concrete type.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve type, using sensible defaults if there is an issue
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail,

        /// <summary>
        /// Only used with Generic type resolution, unregistered concrete types are always resolved
        /// or return a new instance, generic interface types require registration, so this setting
        /// will either attempt to resolve concrete types always, but require registration for
        /// abstractions (that aren't enumerable), or else fail
        /// </summary>
        GenericsOnly
    }
    /// <summary>
    /// An action to apply to the TinyIOC container when registering an type
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Register if no other type/delegate has been registered an implementation
        /// </summary>
        RegisterSingle,

        /// <summary>
        /// Register, no matter how many times a type/delegate is registered
        /// </summary>
        RegisterMultiple,

        /// <summary>
        /// Throw an exception if a type/delegate has already been registered
        /// </summary>
        Fail
    }
    /// <summary>
    /// An action to apply when an abstraction has been registered, and a resolution for a named type
    /// is requested (including those already cached)
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt to resolve unregistered type
        /// </summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail
    }
}
