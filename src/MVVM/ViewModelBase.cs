using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MVVM
{
    /// <summary>
    /// Base of the models and view models: RaisePropertyChanged(() => Property) raises
    /// PropertyChanged with that property's name.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }
}
