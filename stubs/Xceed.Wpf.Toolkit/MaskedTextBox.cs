// Stand-in for Extended.Wpf.Toolkit's MaskedTextBox (not served by any registry here): a plain text box
// under the toolkit's XML namespace, so the plug-in's views compile and show their text.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox
    {
    }
}
