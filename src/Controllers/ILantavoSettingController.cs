/*
 * Exposes the current general client setting.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    using De.Lantavo.Common.Model;
    public interface ILantavoSettingController
    {
        LantavoSetting Setting { get; }
    }
}
