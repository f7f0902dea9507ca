/*
 * Holds one recent-file entry as a bindable object. Each setter stores its field and raises a
 * change notice for itself. The folder, name and access-time setters also raise it for
 * TooltipText, because that read-only text is rebuilt from those three fields on every read.
 * IsPinned raises only its own notice.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace TValueApp.Desktop.Utilities
{
    [Serializable]
    public class RecentFileInfo : NotificationObject
    {
        private string filePath;
        private string fileName;
        private bool isPinned;
        private DateTime lastAccess;

        public RecentFileInfo()
        {
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                RaisePropertyChanged("FilePath");
                RaisePropertyChanged("TooltipText");
            }
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
                RaisePropertyChanged("TooltipText");
            }
        }

        public bool IsPinned
        {
            get { return isPinned; }
            set
            {
                isPinned = value;
                RaisePropertyChanged("IsPinned");
            }
        }

        public DateTime LastAccess
        {
            get { return lastAccess; }
            set
            {
                lastAccess = value;
                RaisePropertyChanged("LastAccess");
                RaisePropertyChanged("TooltipText");
            }
        }

        /// <summary>
        /// Joins folder and name with a backslash and appends the access time in the current
        /// culture's default format. For example, folder dir and name a.tv6 give dir\a.tv6 followed
        /// by the access text.
        /// </summary>
        public string TooltipText
        {
            get { return string.Format("{0}\\{1} (Last access: {2})", filePath, fileName, lastAccess); }
        }

    }
}
