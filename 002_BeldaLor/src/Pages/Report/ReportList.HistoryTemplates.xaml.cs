/*
 * Builds the group-header template for ReportList's grouped list and resolves resources from the
 * page first, then from the application. ReportHistoryTemplateSelector picks an item template by
 * the item's runtime type, taking it from its owner page's resources, so that page must be
 * assigned and must hold all three keys. Two converters turn a PrintFileInfo into complementary
 * visibility flags for its error message. DownlodingReport is an observable row for a download in
 * progress; its Progress callback marshals status and progress updates onto the main thread, where
 * its property setters raise change notifications for bound views.
 */
using PelneRix.Models;
using PelneRix.RemoteComponents.Process;
using PelneRix.RemoteComponents.SpoolManager;
using PelneRix.Utils;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#nullable enable

namespace BeldaLor.Pages.Report
{
	public partial class ReportList : ContentPageBase
	{
		/// <summary>
		/// Template of a group header: the group key, upper-cased, centred in a horizontal layout.
		/// </summary>
		private DataTemplate CreateGroupHeaderTemplate()
		{
			// The factory runs once per header cell, so each header gets its own Label and
			// StackLayout instead of sharing one view.
			return new DataTemplate(() =>
			{
				Label label = new Label
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(0),
					FontSize = 14,
					TextColor = (Color)LookupResource("GroupTitleHeaderColor")
				};
				// The label colour, the converter and its parameter all come through
				// LookupResource, so a page-level resource overrides an application-level one with
				// the same key.
				label.SetBinding(Label.TextProperty, new Binding("Key", converter: (IValueConverter)LookupResource("caseConverter"), converterParameter: "u"));

				StackLayout layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(10, 25, 10, 5)
				};
				layout.Children.Add(label);

				return new ViewCell
				{
					View = layout
				};
			});
		}

		/// <summary>
		/// Checks the page's own Resources first; only when that dictionary is null or lacks the
		/// key does it read the application dictionary through its indexer.
		/// </summary>
		private object LookupResource(string pKey)
		{
			if (Resources != null && Resources.TryGetValue(pKey, out object value))
			{
				return value;
			}
			return Application.Current.Resources[pKey];
		}
	}

	/// <summary>
	/// <seealso cref="DataTemplateSelector" /> selectionnant le template en fonction du type d'Object.
	/// </summary>
	public class ReportHistoryTemplateSelector : DataTemplateSelector
	{
		public static readonly BindableProperty ownerProperty = BindableProperty.Create("owner", typeof(ReportList), typeof(ReportHistoryTemplateSelector), null, BindingMode.OneWayToSource);

		/// <summary>
		/// Must be set before the list asks for templates, because OnSelectTemplate reads
		/// owner.Resources with no null check.
		/// </summary>
		public ReportList owner
		{
			get;
			set;
		}

		/// <summary>
		/// Types are tested in order; any other item type gets a null template.
		/// </summary>
		protected override DataTemplate OnSelectTemplate(object pItem, BindableObject pContainer)
		{
			if (pItem is PrintFileInfo)
			{
				return (DataTemplate)owner.Resources["printFileInfoTemplate"];
			}
			if (pItem is ProcessInformation)
			{
				return (DataTemplate)owner.Resources["processInfoTemplate"];
			}
			if (pItem is DownlodingReport)
			{
				return (DataTemplate)owner.Resources["downloadTemplate"];
			}
			return null;
		}
	}

	/// <summary>
	/// Convert un <see cref="PrintFileInfo" /> and return true if a error message exist.
	/// </summary>
	public class PrintFileInfoErrorVisibleConverter : IValueConverter
	{
		public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
		{
			PrintFileInfo val = pValue as PrintFileInfo;
			// True only when status contains "error" in any case and errorMessage has
			// non-whitespace text, e.g. status "Print Error" with message "timeout" gives true,
			// while "Error" with an empty message gives false.
			return val != null && val.status.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0 && !string.IsNullOrWhiteSpace(val.errorMessage);
		}

		public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Convert un <see cref="PrintFileInfo" /> and return false if a error message exist.
	/// </summary>
	public class PrintFileInfoErrorInvisibleConverter : IValueConverter
	{
		public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
		{
			PrintFileInfo val = pValue as PrintFileInfo;
			// The exact negation of PrintFileInfoErrorVisibleConverter, so for any input one of
			// the two bound views is visible and the other hidden.
			return val == null || val.status.IndexOf("error", StringComparison.OrdinalIgnoreCase) < 0 || string.IsNullOrWhiteSpace(val.errorMessage);
		}

		public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
		{
			throw new NotImplementedException();
		}
	}

	public class DownlodingReport : ObservableObject, IEquatable<DownlodingReport>, IEquatable<string>
	{
		private string _fileName;

		private string _description;

		private int _pageCount;

		private double _progress;

		private string _status;

		public string fileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				setProperty<string>(ref _fileName, value, "fileName");
			}
		}

		public string description
		{
			get
			{
				return _description;
			}
			set
			{
				setProperty<string>(ref _description, value, "description");
			}
		}

		public int pageCount
		{
			get
			{
				return _pageCount;
			}
			set
			{
				setProperty<int>(ref _pageCount, value, "pageCount");
			}
		}

		public double progress
		{
			get
			{
				return _progress;
			}
			set
			{
				setProperty<double>(ref _progress, value, "progress");
				// percentProgress has no setter of its own, so its change is raised here; progress
				// 0.42 shows as 42.
				notifyPropertyChanged("percentProgress");
			}
		}

		public double percentProgress => _progress * 100.0;

		public string status
		{
			get
			{
				return _status;
			}
			set
			{
				setProperty<string>(ref _status, value, "status");
			}
		}

		/// <summary>
		/// A Progress&lt;T&gt; runs its handler on the context captured at construction or on the
		/// thread pool, so the handler also dispatches to the main thread before touching bound
		/// properties.
		/// </summary>
		public Progress<(string? status, double progressValue)> progressCallback
		{
			get;
		}

		public DateTime startTime
		{
			get;
		} = DateTime.Now;

		public DownlodingReport()
		{
			progressCallback = new Progress<(string?, double)>(delegate ((string? status, double completionValue) d)
			{
				Device.BeginInvokeOnMainThread(delegate
				{
					// The reported status is passed through Translation.getValueFromResource
					// before it is stored and shown.
					status = Translation.getValueFromResource(d.status);
					progress = d.completionValue;
				});
			});
		}

		/// <summary>
		/// Identity is the file name compared case-insensitively, so "A.pdf" and "a.pdf" count as
		/// the same download.
		/// </summary>
		public bool Equals(DownlodingReport pOther)
		{
			return string.Equals(fileName, pOther.fileName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Lets a list lookup match a plain file-name string against a report without building a
		/// DownlodingReport.
		/// </summary>
		public bool Equals(string pOther)
		{
			return string.Equals(fileName, pOther, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object? pObj)
		{
			// Routes to the typed overloads; any object that is neither a DownlodingReport nor a
			// string is unequal.
			DownlodingReport val = pObj as DownlodingReport;
			if (val == null)
			{
				string val2 = pObj as string;
				if (val2 == null)
				{
					return false;
				}
				return Equals(val2);
			}
			return Equals(val);
		}

		public override int GetHashCode()
		{
			// A null fileName hashes to 0.
			return fileName?.GetHashCode() ?? 0;
		}
	}
}
