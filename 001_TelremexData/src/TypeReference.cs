namespace Telremex.Errors
{
    /// <summary>
    /// Names a type that may not be loaded, for error messages.
    /// </summary>
    public sealed class TypeReference
    {
        public TypeReference(string typeName)
        {
            TypeName = typeName;
        }

        public string TypeName { get; private set; }

        public override string ToString()
        {
            return TypeName;
        }
    }
}
