/*
 * Gives the recent-files setting a concrete, serializable observable collection type.
 */
using System;

namespace TValueApp.Desktop.Utilities
{
    [Serializable]
    public class RecentFilesSerializableObservableCollection :
       EllaLinSoftware.TValue6Engine.SerializableObservableCollection<RecentFileInfo>
    {
    }
}
