/// <summary>
/// Interaction logic for ComboBox.xaml
/// </summary>
public partial class ComboBox : System.Windows.ResourceDictionary
{
    /// <summary>
    /// Code-behind for the ComboBox.xaml resource dictionary; it adds no logic to the dictionary.
    /// </summary>
    public ComboBox()
    {
    }
}
