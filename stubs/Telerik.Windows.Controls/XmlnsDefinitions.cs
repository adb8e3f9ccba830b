// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): maps the stand-in's namespaces to the Telerik XAML schema.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]
