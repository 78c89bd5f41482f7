using System.Windows;

// Element, SizeChrome, ResizeRotateChrome and MenuChrome take their templates from
// Themes/Generic.xaml in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
