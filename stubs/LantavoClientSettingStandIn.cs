// Stand-in for the client program's settings: the client setting controller, the setting
// controller and the graphics engine's client setting, all settable.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Client.Common;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common.Model;
    public class LantavoClientSettingStandIn : ILantavoClientSettingController<ILantavoGraphicsEngineClientSetting>, ILantavoSettingController, ILantavoGraphicsEngineClientSetting
    {
        public ILantavoGraphicsEngineClientSetting ClientSetting
        {
            get { return this; }
        }
        public LantavoSetting Setting { get; set; } = new LantavoSetting { FileFormatSetting = new LantavoFileFormatSetting() };
        public int NumberOfGffThreads { get; set; } = 1;
        public bool GffKillIdleGraphicsEngines { get; set; }
        public string GraphicsEngineDataPath { get; set; }
        public string GraphicsEngineDebugPath { get; set; }
        public bool GffVerboseMode { get; set; }
    }
}
