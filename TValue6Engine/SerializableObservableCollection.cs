using System;
using System.Collections.ObjectModel;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>An observable collection that can be kept as an XML setting.</summary>
    [Serializable]
    public class SerializableObservableCollection<T> : ObservableCollection<T>
    {
    }
}
