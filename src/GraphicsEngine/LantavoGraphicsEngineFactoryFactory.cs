namespace De.Lantavo.GraphicsEngine
{
    public static class LantavoGraphicsEngineFactoryFactory
    {
        /// <summary>
        /// The folder the graphics engine is installed in.
        /// </summary>
        public static string GraphicsEngineFolder { get; set; }
    }
}
