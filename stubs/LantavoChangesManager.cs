// Stand-in for the client program's changes manager, which the controllers only keep.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Client.Common.Controllers;
    public class LantavoChangesManager : ILantavoChangesManager
    {
    }
}
