/*
 * Exposes a typed client setting; the example binds it together with the general setting
 * controller.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    public interface ILantavoClientSettingController<T>
    {
        T ClientSetting { get; }
    }
}
