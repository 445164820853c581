// Stand-in for Prism.Wpf: maps the XAML namespace http://prismlibrary.com/ onto its types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]
