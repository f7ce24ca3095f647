/*
 * Reports the logon state and raises an event when it changes.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    using System;
    public interface ILantavoConnectionController
    {
        bool IsLoggedOn { get; }
        event EventHandler IsLoggedOnChanged;
    }
}
