/*
 * Page detail for PDF files; adds nothing to the base.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPdfPageDetail : LantavoPageDetail
    {
    }
}
