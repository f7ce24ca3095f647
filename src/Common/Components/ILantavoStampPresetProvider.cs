namespace De.Lantavo.Common.Components
{
    public interface ILantavoStampPresetProvider
    {
        /// <summary>
        /// Returns the preset's filter text, empty when the preset is unknown.
        /// </summary>
        string GetStampPreset(string stampPresetName);
    }
}
