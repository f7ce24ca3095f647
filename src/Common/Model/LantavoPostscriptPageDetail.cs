/*
 * Page detail for PostScript files; adds nothing to the base.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPostscriptPageDetail : LantavoPageDetail
    {
    }
}
