namespace De.Lantavo.Common.Model
{
    /// <summary>
    /// Only passed on to the graphics engine.
    /// </summary>
    public class LantavoHpglSetting
    {
    }
}
