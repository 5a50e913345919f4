/*
 * A named option together with a flag saying whether it is enabled.
 */
namespace MagnuM.Models
{
    public class Option
    {
        public bool IsEnable { get; set; }
        public string OptionName { get; set; }
    }
}
