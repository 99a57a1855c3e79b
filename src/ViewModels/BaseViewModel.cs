using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DD2SaveManager.ViewModels;

/// <summary>
/// Raises PropertyChanged for the view models' properties, so bound views update.
/// </summary>
public abstract class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Stores the value and raises PropertyChanged for the calling property; an equal value
    /// changes nothing and raises nothing.
    /// </summary>
    protected void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
