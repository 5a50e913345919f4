namespace MagnuM.Converters
{
    /// <summary>
    /// Gives the key icon for the ignition state: lit when on, inactive when off.
    /// </summary>
    public class BoolToKeyImageSourceConverter : BoolValueConverter<string>
    {
        public BoolToKeyImageSourceConverter()
        {
            TrueValue = "top_menu_key";
            FalseValue = "ic_key_inactive";
        }
    }
}
