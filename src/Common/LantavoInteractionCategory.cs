namespace De.Lantavo.Common
{
    public enum LantavoInteractionCategory
    {
        /// <summary>
        /// The only category, passed to every download acceptor.
        /// </summary>
        GraphicsEngineDownload
    }
}
