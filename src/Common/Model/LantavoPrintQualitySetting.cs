namespace De.Lantavo.Common.Model
{
    public class LantavoPrintQualitySetting : LantavoQualitySetting
    {
        public LantavoColorManagementColorSpace ColorManagementColorSpace { get; set; }
        /// <summary>
        /// The name of the colour profile.
        /// </summary>
        public string IccSetting { get; set; }
    }
}
