namespace De.Lantavo.Client.Common
{
    using System;
    using System.IO;
    public static class LantavoClientSetting
    {
        /// <summary>
        /// The client's data folder; the graphics engine is installed below it.
        /// </summary>
        public static string DataDirectoryPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lantavo");
    }
}
