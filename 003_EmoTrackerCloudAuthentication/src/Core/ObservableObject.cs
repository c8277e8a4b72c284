using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EmoTracker.Core
{
    /// <summary>
    /// Names the properties whose value follows from the marked one, so they are announced as
    /// changed with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DependentPropertyAttribute : Attribute
    {
        public string[] Properties { get; }

        public DependentPropertyAttribute(params string[] properties)
        {
            Properties = properties;
        }
    }

    /// <summary>
    /// Base of the models that a form binds to.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores a changed value and raises PropertyChanged for the property and for each of its
        /// dependent properties. An unchanged value raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            var dependent = GetType().GetProperty(propertyName).GetCustomAttribute<DependentPropertyAttribute>();
            foreach (var name in dependent?.Properties ?? Array.Empty<string>())
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return true;
        }
    }
}
