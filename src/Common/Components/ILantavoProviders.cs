/*
 * Gives access to the stamp preset provider through one property.
 */
namespace De.Lantavo.Common.Components
{
    public interface ILantavoProviders
    {
        ILantavoStampPresetProvider StampPresetProvider { get; }
    }
}
