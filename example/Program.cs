/*
 * Opens a WPF window holding one Spinner and copies each value it reports into the window title.
 */
using System;
using System.Windows;
using ZensaTro;

namespace SpinnerExample
{
    static class Program
    {
        /// <summary>
        /// WPF requires a single-threaded apartment for its UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Window window = new Window();
            Spinner spinner = new Spinner();
            spinner.UpperRange = 10;
            spinner.IncrememtAmount = 3;
            spinner.ValueChanged += (sender, Value) => window.Title = Value.ToString();
            window.Content = spinner;
            new Application().Run(window);
        }
    }
}
