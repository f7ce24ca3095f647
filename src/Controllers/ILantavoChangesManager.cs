namespace De.Lantavo.Client.Common.Controllers
{
    /// <summary>
    /// Manages deferrals of change actions.
    /// </summary>
    public interface ILantavoChangesManager
    {
    }
}
