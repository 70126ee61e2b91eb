/*
 * Gives the UI small shared helpers. There are message boxes with translated titles, open and save
 * dialogs for .tnk files that start in the configured tank folder, and a WPF converter that binds
 * a nullable bool to one choice of a radio-style pair.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Microsoft.Win32;
using System.Globalization;

namespace WinGraph
{
	public class DateSetter
	{
		/// <summary>
		/// The class holds only this delegate type, which passes a date range.
		/// </summary>
		public delegate void RequestDate(DateTime from, DateTime to);
	}
	
	public class ErrorBox
	{
		public static void Show(String error)
		{
			MessageBox.Show(error, WinGraph.Properties.Resources.otError, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
	
	public class WarningBox
	{
		public static void Show(string warning)
		{
			MessageBox.Show(warning, WinGraph.Properties.Resources.otWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}
	
	public class InfoBox
	{
		public static void Show(string info)
		{
			MessageBox.Show(info, WinGraph.Properties.Resources.otInfo, MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
	
	public class TankDialog
	{
		/// <summary>
		/// The first entry shows only .tnk files and the second shows all files.
		/// </summary>
		private static readonly string Filter = "TNK Files (*.tnk)|*.tnk|All Files (*.*)|*.*";
		
		public static bool GetSaveFileName(out string filename, string serialNumber, Window parentWindow)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.InitialDirectory = Settings.Instance.TankPath;
			dlg.Filter = Filter;
			// The suggested name is the serial number, then the local time as yyyyMMdd_HHmm, then
			// ".tnk". The invariant culture keeps the digits in Western form under any UI culture.
			dlg.FileName = serialNumber + "_" + (DateTime.Now.ToString("yyyyMMdd_HHmm", CultureInfo.InvariantCulture)) + ".tnk";
			
			// ShowDialog returns bool?, so both a null result and a false result count as
			// cancelled and give an empty name.
			if (dlg.ShowDialog() == true)
			{
				filename = dlg.FileName;
				return true;
			}
			else
			{
				filename = "";
				return false;
			}
		}
		
		public static bool GetOpenFileName(out string filename)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = Settings.Instance.TankPath;
			dlg.Filter = Filter;
			dlg.Multiselect = false;
			
			// Unlike the save dialog, this one is shown owned by the application's main window.
			if (dlg.ShowDialog(App.Current.MainWindow) == true)
			{
				filename = dlg.FileName;
				return true;
			}
			else
			{
				filename = "";
				return false;
			}
		}
		
	}
	
	[ValueConversion(typeof(System.Nullable<bool>), typeof(Boolean))]
	public class SuccessConverter : IValueConverter
	{
		/// <summary>
		/// The result is true when value equals the bool given in the parameter. For example,
		/// parameter "False" with value false gives !(false ^ false), which is true. A null value
		/// gives false.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The parameter must parse as "True" or "False" (case is ignored), or Boolean.Parse
			// throws FormatException.
			bool goalVal = Boolean.Parse(parameter.ToString());
			
			if (value == null)
				return false;
			
			return !((bool) value ^ goalVal);
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			
			bool goalVal = Boolean.Parse(parameter.ToString());
			// This maps the control state back the same way, with no null check, so a null value
			// throws.
			return !((bool) value ^ goalVal);
		}
	}
}
