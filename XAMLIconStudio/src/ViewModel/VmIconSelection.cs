using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace  XAMLIconStudio.ViewModel
{
	/// <summary>
	/// Defines the selection behaviour of the icon list
	/// </summary>
	public class VmIconSelection : VmBase
	{
		#region private members
		private List<IconItem> items;
		#endregion

		#region Commands
		/// <summary>
		/// Command fires when the selection of the icon list changes
		/// </summary>
		public ICommand IconListSelectionChanged
		{
			get { return new RelayCommand<System.Windows.Controls.SelectionChangedEventArgs>(OnIconListSelectionChanged); }
		}
		#endregion

		#region properties
		public List<IconItem> Items
		{
			get
			{
				if (items == null) items = new List<IconItem>();
				return items;
			}
			set
			{
				items = value;
			}
		}

		/// <summary>
		/// Allow to select all icons
		/// </summary>
		public bool SelectAll
		{
			set
			{
				if (this.Items == null || this.Items.Count == 0) return;
				foreach (IconItem item in this.Items)
				{
					item.IsSelected = value;
				}
				RaisePropertyChanged(SelectedIconsCountPropertyName);
			}
		}
		public int SelectedIconsCount
		{
			get
			{
				// Computed on every read, so each change to IsSelected flags must be followed by a
				// SelectedIconsCount notification.
				return this.Items.Where(x => x.IsSelected).Count();
			}
		}
		#endregion

		public const string SelectedIconsCountPropertyName = "SelectedIconsCount";

		#region event handlers
		/// <summary>
		/// Fires when list selection changed (User clicked on a row in the list)
		/// </summary>
		private void OnIconListSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (e.RemovedItems != null)
			{
				if (e.RemovedItems.Count > 0)
				{
					System.Windows.Controls.ListBox listBox = e.Source as System.Windows.Controls.ListBox;
					// With exactly one row left selected, every other item is cleared, not only
					// the removed ones, so the count drops to one.
					if (listBox.SelectedItems.Count == 1)
					{
						IconItem selectedItem = listBox.SelectedItem as IconItem;
						foreach (IconItem item in this.Items)
						{
							if (item != selectedItem)
							{
								item.IsSelected = false;
							}
						}
					}
					else
					{
						// Otherwise only rows reported as removed lose their flag; other selected
						// rows keep it.
						foreach (IconItem item in e.RemovedItems)
						{
							item.IsSelected = false;
						}
					}
				}
			}
			RaisePropertyChanged(SelectedIconsCountPropertyName);
		}

		/// <summary>
		/// Need to call this function to refresh items in the data control
		/// </summary>
		/// <param name="sender">The new icon items</param>
		public void OnItemsSourceChanged(Object sender, EventArgs eventArgs)
		{
			if (sender == null) return;
			var items = sender as IEnumerable<IconItem>;
			// The existing list is refilled rather than replaced, so anything holding the Items
			// reference sees the new contents.
			this.Items.Clear();
			this.Items.AddRange(items);
			RaisePropertyChanged(SelectedIconsCountPropertyName);
		}
		#endregion
	}
}
