/*
 * Wraps one part name string, shown under the caption "Part Name".
 */
using System.ComponentModel;

namespace Jalvatia.Model.Base
{
    public class PartItem
    {
        [DisplayName("Part Name")]
        public string Text { get; set; }
        public PartItem(string text)
        {
            Text = text;
        }
    }
}
