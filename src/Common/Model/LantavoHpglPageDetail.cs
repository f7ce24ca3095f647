/*
 * Page detail for HPGL files; adds nothing to the shared base.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoHpglPageDetail : LantavoPageDetail
    {
    }
}
