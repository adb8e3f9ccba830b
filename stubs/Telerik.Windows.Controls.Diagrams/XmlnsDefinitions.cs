// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Diagrams): maps the stand-in's namespaces to the Telerik XAML schema.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
