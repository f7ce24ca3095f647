namespace De.Lantavo.Common
{
    /// <summary>
    /// Messages shared by the components; {0} is the type name.
    /// </summary>
    public static class LantavoCommonResource
    {
        public static readonly string SingletonAlreadyInitialized = "{0} is already initialized.";
        public static readonly string SingletonNotInitialized = "{0} is not initialized.";
    }
}
