/*
 * Holds one accordion entry: a cell view, a detail view and whether it is open.
 */
using Xamarin.Forms;

namespace MagnuM.Accordion
{
    public class AccordionEntry
    {
        public View ViewCell { get; set; }
        public View ViewDetail { get; set; }
        public bool IsOpen { get; set; }
    }
}
