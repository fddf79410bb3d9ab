using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace TELTATRO.RibbonKit
{
	/// <summary>
	/// The view model of one ribbon control: what it shows and the command it runs. Images are
	/// kept as objects (a System.Drawing image for small, a WPF image source for large ones).
	/// </summary>
	public class ControlData : INotifyPropertyChanged
	{
		private string mLabel;
		private string mToolTipTitle;
		private string mToolTipDescription;
		private object mSmallImage;
		private object mLargeImage;
		private ICommand mCommand;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Label { get { return mLabel; } set { Set(ref mLabel, value); } }
		public string ToolTipTitle { get { return mToolTipTitle; } set { Set(ref mToolTipTitle, value); } }
		public string ToolTipDescription { get { return mToolTipDescription; } set { Set(ref mToolTipDescription, value); } }
		public object SmallImage { get { return mSmallImage; } set { Set(ref mSmallImage, value); } }
		public object LargeImage { get { return mLargeImage; } set { Set(ref mLargeImage, value); } }
		public ICommand Command { get { return mCommand; } set { Set(ref mCommand, value); } }

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			if (Equals(field, value))
				return;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	public class ButtonData : ControlData
	{
	}

	public class MenuItemData : ControlData
	{
	}

	/// <summary>A ribbon button with a list of entries under it.</summary>
	public class MenuButtonData : ControlData
	{
		public ObservableCollection<ControlData> ControlDataCollection { get; } = new ObservableCollection<ControlData>();
	}

	/// <summary>A ribbon button that runs its own command and lists more entries under its arrow.</summary>
	public class SplitButtonData : MenuButtonData
	{
	}
}
