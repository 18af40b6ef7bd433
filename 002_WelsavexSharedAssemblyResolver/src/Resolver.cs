namespace Welsavex.Shared.AssemblyResolver
{
    /// <summary>
    /// Declares no members, so an instance holds no state or behavior.
    /// </summary>
    public class Resolver
    {

    }
}
