/*
 * A page of a job file by index; the filter chain reads FilePath and PageIndex through it.
 */
namespace De.Lantavo.Common.Model
{
    using System.Collections.Generic;
    public class LantavoJobPage
    {
        public int PageIndex { get; set; }
        public List<LantavoJobArea> JobAreas { get; } = new List<LantavoJobArea>();
        public LantavoJobFile JobFile { get; set; }
    }
}
