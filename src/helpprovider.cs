/*
 * Adds an attached HelpString property and binds the Help command on every FrameworkElement, so an
 * element that carries a help string opens that topic in the application's compiled help file. The
 * static constructor registers both before the property is first used. CanExecute enables the
 * command only when the string is set, and Executed passes it to the help viewer as the topic.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TelriTra.WorshipManager
{
  static class HelpProvider
  {
    public static readonly DependencyProperty HelpStringProperty;
    static HelpProvider()
    {
      HelpStringProperty = DependencyProperty.RegisterAttached("HelpString", typeof(string), typeof(HelpProvider));
      CommandManager.RegisterClassCommandBinding(
          typeof(FrameworkElement),
          new CommandBinding(
              ApplicationCommands.Help,
              new ExecutedRoutedEventHandler(Executed),
              new CanExecuteRoutedEventHandler(CanExecute)));
    }

    private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      FrameworkElement elem = sender as FrameworkElement;
      if (HelpProvider.GetHelpString(elem) != null)
      {
        e.CanExecute = true;
      }
    }

    private static void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // The path is built from the application base directory, so the help file must sit in a Help
      // folder beside the executable.
      System.Windows.Forms.Help.ShowHelp(null, AppDomain.CurrentDomain.BaseDirectory + @"Help\WorshipManager.chm", HelpProvider.GetHelpString(sender as FrameworkElement));
    }

    public static string GetHelpString(DependencyObject obj)
    {
      return (string)obj.GetValue(HelpStringProperty);
    }
    public static void SetHelpString(DependencyObject obj, string value)
    {
      obj.SetValue(HelpStringProperty, value);
    }
  }
}
