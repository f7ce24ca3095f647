namespace De.Lantavo.Common
{
    using System.IO;
    public static class LantavoNewTools
    {
        /// <summary>
        /// Returns the system temp path unchanged.
        /// </summary>
        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }
    }
}
