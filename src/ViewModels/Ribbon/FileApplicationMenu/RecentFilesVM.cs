/*
 * Keeps the most recently used file list, which is stored in the application settings, and exposes
 * it as a grouped, sorted view. Each entry's PropertyChanged re-raises RecentFiles, so changing an
 * entry such as its pin state refreshes bindings. Entries are unhooked before they are removed.
 * Both adding and removing save the settings at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Microsoft.Practices.Prism.ViewModel;
using TValueApp.Desktop.Properties;
using TValueApp.Desktop.Utilities;
using System.Windows.Data;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
	public class RecentFilesVM : NotificationObject, IRecentFilesVM
	{
		/// <summary>
		/// Hooks only the entries already in the settings; entries added later are hooked in Add. A
		/// null list leaves nothing hooked.
		/// </summary>
		public RecentFilesVM()
		{
			if (Settings.Default.RecentFiles != null)
			{
				foreach (RecentFileInfo row in Settings.Default.RecentFiles)
				{
					row.PropertyChanged += new PropertyChangedEventHandler(file_PropertyChanged);
				}
			}
		}

		private void file_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("RecentFiles");
		}

		/// <summary>
		/// A file is matched on both name and folder. A match only gets its LastAccess refreshed,
		/// so the same path is not stored twice.
		/// </summary>
		private void Add(string filePath, string fileName)
		{
			int maxRecentFiles = 50; // Maximum count of list = 50
			var oldFile =
				Settings.Default.RecentFiles.FirstOrDefault(p => p.FileName == fileName && p.FilePath == filePath);

			// Check if the file is already in the list
			if (oldFile == null)
			{
				// Add new file
				var newFile = new RecentFileInfo
				{
					FilePath = filePath,
					FileName = fileName,
					IsPinned = false,
					LastAccess = System.DateTime.Now
				};

				Settings.Default.RecentFiles.Add(newFile);
				newFile.PropertyChanged += new PropertyChangedEventHandler(file_PropertyChanged);
			}
			else
			{
				// Update last access date and time
				oldFile.LastAccess = System.DateTime.Now;
			}

			// Above 50 entries, the oldest unpinned entries go first. Example: 52 entries give an
			// overflow of 2, so the two unpinned entries with the earliest LastAccess are unhooked
			// and removed; pinned entries are never chosen.
			int fileOverflow = Settings.Default.RecentFiles.Count - maxRecentFiles;

			if (fileOverflow > 0)
			{
				List<RecentFileInfo> listFiles = new List<RecentFileInfo>();
				listFiles.AddRange(Settings.Default.RecentFiles.OrderBy(o => o.LastAccess).Where(p => p.IsPinned == false));

				for (int inc = 0; inc < fileOverflow; inc++)
				{
					listFiles[inc].PropertyChanged -= new PropertyChangedEventHandler(file_PropertyChanged);
					Settings.Default.RecentFiles.Remove(listFiles[inc]);
				}
			}

			// When no default location is set, one is filled in under the user's documents folder
			// before the save.
			if (Settings.Default.DefaultFileLocation == null)
				Settings.Default.DefaultFileLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\TValue 6";

			Settings.Default.Save();

			RaisePropertyChanged("RecentFiles");
		}

		/// <summary>
		/// Splits a full path into folder and file name; for example, C:\Docs\loan becomes C:\Docs
		/// and loan.
		/// </summary>
		public void AddRecent(string filePath)
		{
			string filePathToAdd = System.IO.Path.GetDirectoryName(filePath);
			string fileToAdd = System.IO.Path.GetFileName(filePath);

			Add(filePathToAdd, fileToAdd);
		}

		public void RemoveRecent(RecentFileInfo fileToRemove)
		{
			fileToRemove.PropertyChanged -= new PropertyChangedEventHandler(file_PropertyChanged);

			Settings.Default.RecentFiles.Remove(fileToRemove);
			Settings.Default.Save();

			RaisePropertyChanged("RecentFiles");
		}

		public ICollectionView RecentFiles
		{
			get
			{
				if (Settings.Default.RecentFiles != null)
				{
					// The view puts pinned entries first (true sorts before false in descending
					// order) and, within each group, the newest LastAccess first. Grouping and
					// sorting are added only when the view has no sort yet, so they are not
					// stacked twice.
					ICollectionView recentFiles = CollectionViewSource.GetDefaultView(Settings.Default.RecentFiles.OrderBy(o => o.LastAccess));

					// To initialize the Grouping and Sorting only once
					if (recentFiles.SortDescriptions.Count == 0)
					{
						// Group the "IsPinned" of true first
						recentFiles.GroupDescriptions.Add(new PropertyGroupDescription("IsPinned"));
						recentFiles.SortDescriptions.Add(new SortDescription("IsPinned", ListSortDirection.Descending));

						// Sort the "LastAccess" to descending order
						recentFiles.SortDescriptions.Add(new SortDescription("LastAccess", ListSortDirection.Descending));
					}

					return recentFiles;
				}

				return null;
			}
		}
	}
}
