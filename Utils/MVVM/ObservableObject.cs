using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Utils.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property named by an expression.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called as OnPropertyChanged(() => Property); the name is read from the expression, so it
        /// follows a rename.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            MemberExpression member = (MemberExpression)property.Body;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
