namespace Registry
{
    /// <summary>
    /// Names the tool's message records; the string table is read through it.
    /// </summary>
    internal sealed class MessageCatalog
    {
    }
}
