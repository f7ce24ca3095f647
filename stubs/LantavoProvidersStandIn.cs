// Stand-in for the client program's providers: the stamp presets, by name.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Common.Components;
    using System.Collections.Generic;
    /// <summary>
    /// A null or unknown preset name gives an empty string.
    /// </summary>
    public class LantavoProvidersStandIn : ILantavoProviders, ILantavoStampPresetProvider
    {
        public Dictionary<string, string> StampPresets { get; } = new Dictionary<string, string>();
        public ILantavoStampPresetProvider StampPresetProvider
        {
            get { return this; }
        }
        public string GetStampPreset(string stampPresetName)
        {
            string preset;
            return stampPresetName != null && StampPresets.TryGetValue(stampPresetName, out preset) ? preset : string.Empty;
        }
    }
}
